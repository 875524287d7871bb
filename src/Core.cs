/*
 * Implements a card-terminal payment processor for the host POS plugin API. Purchases and refunds
 * run in a modal WPF dialog on a separate STA thread, and the calling thread blocks until that
 * thread finishes. Pay and ReturnPayment turn the dialog's result into either an exception or, for
 * a purchase, report info plus rollback data that a later refund reads back for its reference
 * number. The processor keeps the most recently created window in a field, which the window
 * helpers write and read around each dialog run. Helper types add debug-gated JSON logging,
 * PIN-based credentials, text chunking and receipt printing, with status and operation names taken
 * from localized resources.
 */
using Resto.Front.Api.ObvoVel.External.JSON;
using Resto.Front.Api.ObvoVel.Helpers;
using Resto.Front.Api.ObvoVel.WpfWindow;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Linq;
using Resto.Front.Api.Exceptions;
using System.Runtime.CompilerServices;
using System.IO;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using Resto.Front.Api.ObvoVel.External;
using Resto.Front.Api.ObvoVel.External.Enums;
using System.Windows.Media.TextFormatting;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.ObvoVel.Properties;
using Resto.Front.Api.Extensions;
using System.Collections.Generic;
using System.Xml.Linq;


namespace Resto.Front.Api.ObvoVel
{
    /// <summary>
    /// Logging, credential and string helpers used across the plugin.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Logs any object as JSON, but only when the DebugMode setting is on. The compiler fills
        /// ClassName with the calling member's name, filename with the source path (reduced to its
        /// file name) and LineNumber with the call line. For example, a call from Pay yields "Pay
        /// (file:Core.cs , line N) ::" followed by the JSON on the next line.
        /// </summary>
        public static void Debug(this ILog log, object data, 
            [CallerMemberName] string ClassName = "",
            [CallerLineNumber] long LineNumber = 0,
            [CallerFilePath] string filename = "")
        {
            if (Settings.Default.DebugMode)
            {
                var json = JsonConvert.SerializeObject(data);
                // The string argument selects the string overload below, which checks DebugMode
                // again and writes at Info level.
                Debug(log, $"{ClassName} (file:{Path.GetFileName(filename)} , line {LineNumber}) ::\n{json}");
            }
        }

        /// <summary>
        /// Unlike Debug, this always writes, whatever DebugMode says, at Error level with the same
        /// caller header and JSON body.
        /// </summary>
        public static void Error(this ILog log, object data, 
            [CallerMemberName] string ClassName = "",
            [CallerLineNumber] long LineNumber = 0,
            [CallerFilePath] string filename = "")
        {
            var json = JsonConvert.SerializeObject(data);
            log.Error($"{ClassName} (file:{Path.GetFileName(filename)} , line {LineNumber}) ::\n{json}");
        }

        /// <summary>
        /// Writes at Info level with a "(DEBUG)" prefix, so these lines appear only while DebugMode
        /// is on.
        /// </summary>
        public static void Debug(this ILog log, string text)
        {
            if (Settings.Default.DebugMode)
            {
                log.Info($"(DEBUG) {text}");
            }
        }

        /// <summary>
        /// Signs in with a fixed PIN string to get credentials for operations that need them. A
        /// failed sign-in is logged as a warning and the AuthenticationException is rethrown to the
        /// caller.
        /// </summary>
        [CanBeNull]
        public static Resto.Front.Api.Data.Security.ICredentials GetCredentials(this IOperationService operationService)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }
            try
            {
                return operationService.AuthenticateByPin("PLUGIN_USER_PIN");
            }
            catch (System.Security.Authentication.AuthenticationException)
            {
                PluginContext.Log.Warn("Can't authenticate plugin user.");
                throw;
            }
        }
        
        /// <summary>
        /// Submits an edit session under freshly obtained plugin credentials, so each call
        /// authenticates again and can throw whatever GetCredentials throws.
        /// </summary>
        public static Editors.ISubmittedEntities SubmitChanges(this IOperationService os, Editors.IEditSession session)
        {
            if (os == null)
            {
                throw new ArgumentNullException(nameof(os));
            }
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            return os.SubmitChanges(os.GetCredentials(), session);
        }

        /// <summary>
        /// Splits a string into pieces of chunkSize characters, with the last piece holding the
        /// remainder. For example, 70 characters with size 32 give 32, 32 and 6. A string no longer
        /// than chunkSize comes back as a single piece, and an empty input gives an empty list.
        /// </summary>
        public static List<string> GetChunks(this string value, int chunkSize)
        {
            {
                List<string> lst = new List<string>();

                while (value.Length > chunkSize)
                {
                    lst.Add(value.Substring(0, chunkSize));
                    value = value.Substring(chunkSize);
                }

                // Only an empty input reaches this point with an empty value. A length that is an
                // exact multiple, such as 64 with size 32, still leaves its last full 32-character
                // chunk here to be added.
                if (value != "")
                    lst.Add(value);

                return lst;
            }
        }
    }


    /// <summary>
    /// Payment processor registered under PluginHelpers' key and name. Each card operation blocks
    /// the calling thread while a dialog runs, and the outcome is read back from the window
    /// afterwards.
    /// </summary>
    public sealed class GarmeFenPaymentProcessor : IPaymentProcessor, IDisposable
    {
        /// <summary>
        /// Process name searched for when the dialog loads, so the dialog can be placed inside that
        /// process's main window.
        /// </summary>
        private const string AppProcessName = "iikoFront.Net";

        /// <summary>
        /// Latest dialog window. EntryPointToTransaction sets it on the dialog thread, and
        /// RunWindowThread and Close read it.
        /// </summary>
        Window window;

        #region Common properties
                
    public string PaymentSystemKey => PluginHelpers.PaymentSystemKey;

        public string PaymentSystemName => PluginHelpers.PaymentSystemName;

        #endregion // Common properties

        public GarmeFenPaymentProcessor()
        {            
            
        }

        #region IPaymentProcessor

        /// <summary>
        /// Silent payment depends only on the SilentPay flag of the PaymentAdditionalData stored in
        /// the context; with no such data the answer is false.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            var data = context.GetCustomData<PaymentAdditionalData>();
            return data?.SilentPay ?? false;
        }        

        public void CollectData(Guid orderId, Guid paymentTypeId, Resto.Front.Api.Data.Security.IUser cashier, IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager, IPaymentDataContext context)
        {
            
        }

        /// <summary>
        /// An emergency cancel is carried out as an ordinary refund, with the same dialog and
        /// checks as ReturnPayment.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, Resto.Front.Api.Data.Security.IUser cashier, IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager, IPaymentDataContext context)
        {
            ReturnPayment(sum, orderId, paymentTypeId, transactionId, pointOfSale, cashier, printer, viewManager, context);
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, Resto.Front.Api.Data.Security.IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            throw new System.NotImplementedException();
        }

        public void OnPaymentAdded(Resto.Front.Api.Data.Orders.IOrder order, Resto.Front.Api.Data.Payments.IPaymentItem paymentItem, Resto.Front.Api.Data.Security.IUser cashier, IOperationService operationService, IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager, IPaymentDataContext context)
        {
            
        }

        public bool OnPreliminaryPaymentEditing(Resto.Front.Api.Data.Orders.IOrder order, Resto.Front.Api.Data.Payments.IPaymentItem paymentItem, Resto.Front.Api.Data.Security.IUser cashier, IOperationService operationService, IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager, IPaymentDataContext context)
        {
            return false;
        }

        /// <summary>
        /// Runs a purchase for sum in the terminal dialog and succeeds only if the result passes
        /// both checks below. On success, the card number goes into report info and the answer
        /// parameters are saved as rollback data for a later refund.
        /// </summary>
        public void Pay(decimal sum, Resto.Front.Api.Data.Orders.IOrder order, Resto.Front.Api.Data.Payments.IPaymentItem paymentItem, Guid transactionId, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, Resto.Front.Api.Data.Security.IUser cashier, IOperationService operationService, IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager, IPaymentDataContext context)
        {

            var log = PluginContext.Log;

            log.Info("Pay started.");

            var runOperationOnTerminalClass = ShowDialogToTransaction(EnumOperations.Purchase, sum);

            log.Debug("Window ShowDialogToTransaction closed.");

            // First check: a non-zero error code from the terminal layer fails the payment with
            // that code and message.
            if (runOperationOnTerminalClass?.Error != null && runOperationOnTerminalClass.Error.Code != 0)
            {
                throw new PaymentActionFailedException($"{runOperationOnTerminalClass.Error.Code} {runOperationOnTerminalClass.Error.Message}");
            }

            // Second check: a missing result, or an answer code equal to "1", fails with the bank
            // host code. With a null result, String.Format renders that code as empty text.
            if (runOperationOnTerminalClass == null || runOperationOnTerminalClass?.ParamsAnswer?.Code.Equals("1") == true)
            {
                throw new PaymentActionFailedException(String.Format(Resources.Language.PaymentActionFailedWithBankCode, runOperationOnTerminalClass?.ParamsAnswer?.HostRc));
            }

            context.SetInfoForReports(runOperationOnTerminalClass.ParamsAnswer.Pan, "");
            // ReturnPayment reads this object back to get the reference number for the refund.
            context.SetRollbackData(runOperationOnTerminalClass.ParamsAnswer);

            log.Info("Pay finished.");
        }

        public void PaySilently(decimal sum, Resto.Front.Api.Data.Orders.IOrder order, Resto.Front.Api.Data.Payments.IPaymentItem paymentItem, Guid transactionId, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, Resto.Front.Api.Data.Security.IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            throw new System.NotImplementedException(Resources.Language.FunctionNotRealized);
        }

        /// <summary>
        /// Refunds sum against the earlier purchase, taking the reference number from the rollback
        /// data that Pay stored. It then applies the same two result checks as Pay and saves
        /// nothing on success.
        /// </summary>
        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, Resto.Front.Api.Data.Security.IUser cashier, IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager, IPaymentDataContext context)
        {
            
            var data = context.GetRollbackData<PaymentAnswerParameters>();
            


            var runOperationOnTerminalClass = ShowDialogToTransaction(EnumOperations.Refund, sum, data.Rrn);
            if (runOperationOnTerminalClass?.Error != null && runOperationOnTerminalClass.Error.Code != 0)
            {
                throw new PaymentActionFailedException($"{runOperationOnTerminalClass.Error.Code} {runOperationOnTerminalClass.Error.Message}");
            }

            if (runOperationOnTerminalClass == null ||  runOperationOnTerminalClass.ParamsAnswer?.Code.Equals("1") == true)
            {
                throw new PaymentActionFailedException(String.Format(Resources.Language.PaymentActionFailedWithBankCode, runOperationOnTerminalClass?.ParamsAnswer?.HostRc));
            }

        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, Resto.Front.Api.Data.Security.IUser cashier, IReceiptPrinter printer, Resto.Front.Api.UI.IViewManager viewManager)
        {
            throw new System.NotImplementedException(Resources.Language.RefundFromClosedSessionForbidden);
        }

        #endregion // IPaymentProcessor

        #region IDisposable

        public void Dispose()
        {
            
        }

        #endregion // IDisposable

        #region Window helpers

        /// <summary>
        /// Shows the window as a borderless, topmost modal dialog. Once it loads, the window is
        /// reparented into the host process's main window and centred there. ShowDialog blocks this
        /// thread until the window closes.
        /// </summary>
        private void showEmbeddedDialog(Window window)
        {
            window.Topmost = true;
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.HorizontalContentAlignment = HorizontalAlignment.Center;
            window.VerticalContentAlignment = VerticalAlignment.Center;
            window.WindowStyle = WindowStyle.None;
            window.ShowActivated = true;
            window.Top = 0;
            window.Left = 0;

            window.Loaded += (object sender, RoutedEventArgs args) =>
            {
                // SingleOrDefault returns null when no such process runs, and the dialog then
                // keeps its default placement. It throws if more than one process has that name.
                var process = Process.GetProcessesByName(AppProcessName).SingleOrDefault();

                if (process == null)
                {
                    return;
                }

                var handle = process.MainWindowHandle;

                Rectangle windowFrontRect;
                WindowHelpers.GetWindowRect(handle, out windowFrontRect);

                var windowEmbeddedHandle = new WindowInteropHelper(window).Handle;

                // Fixed dialog size, used both for centring and for the final position call.
                const int width = 392;
                const int height = 360;

                WindowHelpers.SetParent(windowEmbeddedHandle, handle);

                // Centres the dialog inside the host rectangle. With a 1024×768 host, top = 768/2
                // − 180 = 204 and left = 1024/2 − 196 = 316, and SetWindowPos then receives 308
                // and 209.
                var top = (int)((windowFrontRect.Bottom - windowFrontRect.Top) / 2d - height / 2d);
                var left = (int)((windowFrontRect.Right - windowFrontRect.Left) / 2d - width / 2d);

                WindowHelpers.SetWindowPos(windowEmbeddedHandle, IntPtr.Zero, left - 8, top + 5, width, height, 0);
            };

            // When the window closes, Close also shuts down its dispatcher and interrupts the
            // dialog thread.
            window.Closed += (object s, EventArgs e) =>
            {
                Close();
            };

            window.ShowDialog();
        }
        
        /// <summary>
        /// Creates the dialog for a non-payment terminal operation on the dialog thread and stores
        /// it in the window field before showing it.
        /// </summary>
        void EntryPointToTransaction(EnumOperationOnTerminal enumMethod)
        {
            window = new GarmeFenWindow(enumMethod);
            showEmbeddedDialog(window);
        }

        /// <summary>
        /// Same as above for purchase, refund or cancel, with an amount and an optional reference
        /// number that is empty by default.
        /// </summary>
        void EntryPointToTransaction(EnumOperations enumOperations, decimal sum, string rrn = "")
        {
            window = new GarmeFenWindow(enumOperations, sum, rrn);
            showEmbeddedDialog(window);
        }

        /// <summary>
        /// Runs entryPoint on a new STA thread, which WPF windows require, and waits for it to
        /// finish. The result then comes from the window that entryPoint stored, or is null if no
        /// window was stored or it is not a GarmeFenWindow. IsBackground keeps this thread from
        /// holding the process open.
        /// </summary>
        RunOperationOnTerminalClass RunWindowThread(ThreadStart entryPoint)
        {
            var thread = new Thread(entryPoint) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);

            thread.Start();
            thread.Join();

            return (window as GarmeFenWindow)?.RunOperationOnTerminalClassResult;
        }

        /// <summary>
        /// Non-payment terminal operation with no amount; returns the dialog's result as
        /// RunWindowThread does.
        /// </summary>
        public RunOperationOnTerminalClass ShowDialogToTransaction(EnumOperationOnTerminal enumOperations)
        {
            return RunWindowThread(() => EntryPointToTransaction(enumOperations));
        }

        public RunOperationOnTerminalClass ShowDialogToTransaction(EnumOperations enumOperations, decimal sum, string rrn = "")
        {
            return RunWindowThread(() => EntryPointToTransaction(enumOperations, sum, rrn));
        }
        

        /// <summary>
        /// Called from the window's Closed handler on the dialog thread.
        /// </summary>
        void Close()
        {
            window.Close();
            DisposeWindow();
        }

        /// <summary>
        /// Stops the window's dispatcher loop and interrupts its thread; it does nothing when no
        /// window has been created.
        /// </summary>
        void DisposeWindow()
        {
            if (window != null)
            {
                window.Dispatcher.InvokeShutdown();
                window.Dispatcher.Thread.Interrupt();
                PluginContext.Log.Debug("closed other wpf window");
            }
        }
        #endregion // Window helpers
    }

    /// <summary>
    /// Fixed identifiers of the payment system, plus mappings from terminal enums to localized
    /// display text.
    /// </summary>
    internal class PluginHelpers
    {

        public static string VersionDB { get => "001"; }

        public static string PaymentSystemKey => "GarmeFenPayment";

        public static string PaymentSystemName => "GarmeFen Payment";

        /// <summary>
        /// Maps a terminal status to localized text; any status not listed keeps the unknown-status
        /// text.
        /// </summary>
        public static string ConvertStatus(EnumOperationStatuses status)
        {
            var result = Resources.Language.EnumUnknowStatus;

            switch (status)
            {
                case EnumOperationStatuses.OperationStarted:
                    result = Resources.Language.EnumOperationOnPinpad;
                    break;
                case EnumOperationStatuses.CurrencySelection:
                    result = Resources.Language.EnumSelectCurrency;
                    break;
                case EnumOperationStatuses.AmountInput:
                    result = Resources.Language.EnumEnterAmountOnPinpad;
                    break;
                case EnumOperationStatuses.PaymentMethodSelection:
                    result = Resources.Language.EnumInsertCard;
                    break;
                case EnumOperationStatuses.CardholderVerification:
                    result = Resources.Language.EnumCheckCardHolder;
                    break;
                case EnumOperationStatuses.Connection:
                    result = Resources.Language.EnumConnectionToHost;
                    break;
                case EnumOperationStatuses.Request:
                    result = Resources.Language.EnumRequestToHost;
                    break;
                case EnumOperationStatuses.Response:
                    result = Resources.Language.EnumResponseFromHost;
                    break;
                case EnumOperationStatuses.Aborted:
                    result = Resources.Language.EnumOperationCanceled;
                    break;
                case EnumOperationStatuses.Failed:
                    result = Resources.Language.EnumOperationFailed;
                    break;
                case EnumOperationStatuses.Success:
                    result = Resources.Language.EnumOperationCompleted;
                    break;
                case EnumOperationStatuses.Timeout:
                    result = Resources.Language.EnumOperationTimedout;
                    break;
                case EnumOperationStatuses.OperationFinished:
                    result = Resources.Language.EnumPinpadOperationCompleted;
                    break;
                case EnumOperationStatuses.Printing:
                    result = Resources.Language.Printing;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Builds printer markup. The text is split at each CR and each LF, lines longer than 40
        /// characters are cut into 32-character pieces, and each resulting line becomes one f0
        /// element under a doc root. For example, a 45-character line prints as 32 and then 13
        /// characters, while a 40-character line stays whole.
        /// </summary>
        public static XElement PreparePrint(string value)
        {
            var splitValue = value.Split(new char[] { '\r', '\n' }).ToList();


            var doc = new XElement("doc");

            var printLines = new List<string>();
            foreach (var part in splitValue)
            {
                if (part.Length > 40)
                {
                    var chunks = part.GetChunks(32);
                    printLines.AddRange(chunks);

                }
                else
                    printLines.Add(part);
            }
            foreach (var part in printLines)
            {


                doc.Add(new XElement("f0", part));
            }

            return doc;
        }

        /// <summary>
        /// Maps report-type operations to localized names; any other value falls back to the enum
        /// member's name.
        /// </summary>
        public static string ConvertMethodType(EnumOperationOnTerminal enumOperationOnTerminal)
        {
            var result = string.Empty;

            switch (enumOperationOnTerminal)
            {
                case EnumOperationOnTerminal.ShortReport:
                    result = Resources.Language.ShortReport;
                    break;
                case EnumOperationOnTerminal.FullReport:
                    result = Resources.Language.ReportFull;
                    break;
                case EnumOperationOnTerminal.Reconciliation:
                    result = Resources.Language.Reconciliation;
                    break;
                case EnumOperationOnTerminal.SetDateTime:
                    result = Resources.Language.ReportTimeSync;
                    break;
                default:
                    result = enumOperationOnTerminal.ToString();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps payment operations to localized names; values not listed give an empty string.
        /// </summary>
        internal static string ConvertOperationType(EnumOperations enumOperations)
        {
            var result = string.Empty;

            switch (enumOperations)
            {
                case EnumOperations.Cancel:
                    result = Resources.Language.OperationCancel;
                    break;
                case EnumOperations.Purchase:
                    result = Resources.Language.OperationPurchase;
                    break;
                case EnumOperations.Refund:
                    result = Resources.Language.OperationRefund;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Prints text as markup on one printer chosen by the PrinterIiko setting. When no printer
        /// is found, the failure is only logged and nothing is thrown.
        /// </summary>
        internal static void PrintData(string text)
        {            
            Extensions.Debug(PluginContext.Log, "PrintData started.");
            IPrinterRef printerRef = null;
            // A setting of 0 picks the receipt cheque printer; any other value picks the bill
            // printer.
            if (Settings.Default.PrinterIiko == 0)
            {
                printerRef = PluginContext.Operations.TryGetReceiptChequePrinter(true);
            }
            else
            {
                printerRef = PluginContext.Operations.TryGetBillPrinter(null, false);
            }

            Extensions.Debug(PluginContext.Log, $"PrinterIiko : {Settings.Default.PrinterIiko}.");
            if (printerRef != null)
            {
                Extensions.Debug(PluginContext.Log, $"PrintData prepare XML.");
                Document document = new Document { Markup = PreparePrint(text) };

                Extensions.Debug(PluginContext.Log, $"PrintData print XML.");
                PluginContext.Operations.Print(printerRef, document, false);               

                Extensions.Debug(PluginContext.Log, $"PrintData printed XML.");
            }
            else
            {
                PluginContext.Log.Error("Printer not configured.");
            }
        }


     }

    /// <summary>
    /// Custom payment data that CanPaySilently reads from the payment context.
    /// </summary>
    [Serializable]
    public class PaymentAdditionalData
    {
        public bool SilentPay { get; set; }
    }
}
