// Stand-in for the front host's plugin API (Resto.Front.Api): only the types and members that the
// plugin calls, written from those calls. It is not the host's own assembly, and holds no host logic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// What the host hands the plugin; the host sets it before it creates the plugin.
    /// </summary>
    public static class PluginContext
    {
        public static ILog Log { get; internal set; }

        public static IOperationService Operations { get; internal set; }

        public static INotificationService Notifications { get; internal set; }
    }

    /// <summary>
    /// The class that the host creates when it loads the plugin, and disposes when it unloads it.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message);
    }

    public interface IPrinterRef
    {
    }

    public interface IReceiptPrinter
    {
    }

    public interface IPaymentDataContext
    {
        T GetCustomData<T>();

        T GetRollbackData<T>();

        void SetRollbackData<T>(T data);

        void SetInfoForReports(string cardNumber, string comment);
    }

    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }

        string PaymentSystemName { get; }

        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);

        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager);
    }

    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);

        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession session);

        IRestaurant GetHostRestaurant();

        ITerminalSettings GetHostTerminalSettings();

        IPrinterRef TryGetReceiptChequePrinter(bool useDefault);

        IPrinterRef TryGetBillPrinter(IOrder order, bool useDefault);

        void Print(IPrinterRef printer, Document document, bool asynchronously);

        void AddErrorMessage(string message, string source, TimeSpan timeout);

        void AddNotificationMessage(string message, string source, TimeSpan timeout);

        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool canProcessInBackground);

        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback);

        IEnumerable<IPaymentType> GetPaymentTypes();

        string GetPaymentSystemKey(IPaymentType paymentType);
    }

    public interface INotificationService
    {
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing { get; }

        IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Attributes.JetBrains
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }

    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message)
        {
        }
    }

    public class PaymentSystemRegistrationException : Exception
    {
        public PaymentSystemRegistrationException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <summary>
        /// Shows the items and returns the index of the chosen one, or -1 when the popup is closed.
        /// </summary>
        int ShowChooserPopup(string title, IList<string> items, int selectedIndex);
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class ViewManagerExtensions
    {
        /// <summary>
        /// Returns the chosen item, or the default value when the popup is closed without a choice.
        /// </summary>
        public static T ShowChooserPopup<T>(this IViewManager viewManager, string title, IList<T> items, Func<T, string> itemTitle, T selectedItem)
        {
            var index = viewManager.ShowChooserPopup(title, items.Select(itemTitle).ToList(), items.IndexOf(selectedItem));
            return index < 0 ? default(T) : items[index];
        }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale
    {
    }

    public interface IRestaurant
    {
        ICurrency Currency { get; }
    }

    public interface ICurrency
    {
        NumberFormatInfo FormatInfo { get; }
    }

    public interface ITerminalSettings
    {
        CultureInfo Culture { get; }

        CultureInfo UICulture { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentItem
    {
    }

    public enum PaymentTypeKind
    {
        External
    }

    public interface IPaymentType
    {
        Guid Id { get; }

        PaymentTypeKind Kind { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }

    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Data.Print
{
    public class Document
    {
        public XElement Markup { get; set; }
    }
}

namespace Resto.Front.Api.Editors
{
    public interface IEditSession
    {
    }

    public interface ISubmittedEntities
    {
    }
}
