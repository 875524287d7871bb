// Stand-in for the front host program: a plain host that host code (the tests, the start example)
// starts, and that sets PluginContext. It writes what the plugin gives it to the console and keeps it.
// It is not the real host. Its licence check refuses every licence.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Security.Authentication;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public sealed class PlainHost : ILog, IOperationService, INotificationService, ITerminalSettings, IRestaurant, ICurrency
    {
        /// <summary>
        /// Makes a new host the one that PluginContext hands the plugin.
        /// </summary>
        public static PlainHost Start()
        {
            var host = new PlainHost();
            PluginContext.Log = host;
            PluginContext.Operations = host;
            PluginContext.Notifications = host;
            return host;
        }

        public List<string> LogLines { get; } = new List<string>();

        public List<string> ErrorMessages { get; } = new List<string>();

        public List<string> NotificationMessages { get; } = new List<string>();

        public Dictionary<string, Action<(IViewManager viewManager, IReceiptPrinter printer)>> PluginsMenuButtons { get; } =
            new Dictionary<string, Action<(IViewManager viewManager, IReceiptPrinter printer)>>();

        /// <summary>
        /// The front's culture; the restaurant's currency takes its decimal digits from it.
        /// </summary>
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        public CultureInfo UICulture { get; set; } = CultureInfo.CurrentUICulture;

        /// <summary>
        /// Either printer may be set to null: the front then has none.
        /// </summary>
        public PlainPrinter ReceiptChequePrinter { get; set; } = new PlainPrinter("receipt cheque printer");

        public PlainPrinter BillPrinter { get; set; } = new PlainPrinter("bill printer");

        public Subject<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing { get; } =
            new Subject<(IReceiptPrinter printer, IViewManager viewManager)>();

        public Subject<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; } =
            new Subject<(CultureInfo culture, CultureInfo uiCulture)>();

        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> INotificationService.CafeSessionClosing => CafeSessionClosing;

        IObservable<(CultureInfo culture, CultureInfo uiCulture)> INotificationService.CurrentCultureChanged => CurrentCultureChanged;

        ICurrency IRestaurant.Currency => this;

        NumberFormatInfo ICurrency.FormatInfo => Culture.NumberFormat;

        private void Write(string level, string text)
        {
            var line = $"{level} {text}";
            LogLines.Add(line);
            Console.WriteLine(line);
        }

        public void Info(string message) => Write("INFO", message);

        public void Warn(string message) => Write("WARN", message);

        public void Error(string message) => Write("ERROR", message);

        /// <summary>
        /// The plain host has no users, so no PIN signs in.
        /// </summary>
        public ICredentials AuthenticateByPin(string pin) => throw new AuthenticationException("No user has this PIN.");

        public ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession session) => throw new NotSupportedException("The plain host keeps no entities.");

        public IRestaurant GetHostRestaurant() => this;

        public ITerminalSettings GetHostTerminalSettings() => this;

        public IPrinterRef TryGetReceiptChequePrinter(bool useDefault) => ReceiptChequePrinter;

        public IPrinterRef TryGetBillPrinter(IOrder order, bool useDefault) => BillPrinter;

        public void Print(IPrinterRef printer, Document document, bool asynchronously)
        {
            var plainPrinter = (PlainPrinter)printer;
            plainPrinter.Documents.Add(document);
            foreach (var line in document.Markup.Elements())
            {
                Console.WriteLine($"[{plainPrinter.Name}] {line.Value}");
            }
        }

        public void AddErrorMessage(string message, string source, TimeSpan timeout)
        {
            ErrorMessages.Add(message);
            Write("ERROR MESSAGE", $"{source}: {message}");
        }

        public void AddNotificationMessage(string message, string source, TimeSpan timeout)
        {
            NotificationMessages.Add(message);
            Write("NOTIFICATION", $"{source}: {message}");
        }

        /// <summary>
        /// The host's licence check: the plain host holds no licence, so it refuses every payment system.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool canProcessInBackground)
        {
            var moduleId = paymentSystem.GetType().Assembly.GetTypes()
                .Select(type => type.GetCustomAttribute<PluginLicenseModuleIdAttribute>())
                .FirstOrDefault(attribute => attribute != null)?.ModuleId;
            throw new LicenseRestrictionException($"No licence for module {moduleId}: payment system '{paymentSystem.PaymentSystemName}' is not registered.");
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback)
        {
            PluginsMenuButtons.Add(caption, callback);
            return Disposable.Create(() => PluginsMenuButtons.Remove(caption));
        }

        /// <summary>
        /// The plain host has no payment types, so it also knows no payment system key.
        /// </summary>
        public IEnumerable<IPaymentType> GetPaymentTypes() => Enumerable.Empty<IPaymentType>();

        public string GetPaymentSystemKey(IPaymentType paymentType) => null;
    }

    public sealed class PlainPrinter : IPrinterRef
    {
        public PlainPrinter(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<Document> Documents { get; } = new List<Document>();
    }
}
