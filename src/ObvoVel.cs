/*
 * Starts and stops the plugin inside the host. The constructor sets thread cultures from the host
 * terminal and points the native library search at a folder chosen by Windows major version and
 * process bitness. It then tests the pinpad connection, sets the pinpad clock if the test
 * succeeds, and registers the payment processor and host hooks. Every hook is pushed onto a stack
 * that Dispose unwinds. The processor sits in a static property, which the plugin-menu and
 * shift-closing handlers use to open terminal operations in their dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.ObvoVel.External;
using Resto.Front.Api.ObvoVel.Properties;
using Resto.Front.Api.ObvoVel.Resources;
using Resto.Front.Api.UI;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using System.IO;
using static Resto.Front.Api.Extensions.ViewManagerExtensions;

namespace Resto.Front.Api.ObvoVel
{
    [PluginLicenseModuleId(21046018)]
    public sealed class ObvoVel : IFrontPlugin
    {
        /// <summary>
        /// Holds each disposable registration made in the constructor. A Stack enumerates the last
        /// pushed item first, so Dispose releases the culture subscription first and the payment
        /// system registration last.
        /// </summary>
        private readonly Stack<IDisposable> subscribtions;

        public ObvoVel()
        {
            // Runs before any Language string is read below, so the notifications and menu labels
            // come out in the terminal's language.
            ReinitializeCulture();
            
            var windowsVersion = new LibCashReg.OSVERSIONINFOEX();
            // RtlGetVersion needs the size field set to the struct's marshaled size before the
            // call fills in the rest.
            windowsVersion.OSVersionInfoSize = Marshal.SizeOf(typeof(LibCashReg.OSVERSIONINFOEX));
            LibCashReg.RtlGetVersion(ref windowsVersion);

            string _64digit = Environment.Is64BitProcess ? "_64" : "_32";
            // Example: major version 10 in a 64-bit process gives "win10_64"; any other major
            // version, such as 6, in a 32-bit process gives "win7_32".
            string win_dir = windowsVersion.MajorVersion == 10 ? $"win10{_64digit}" : $"win7{_64digit}";

            string libFolderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), win_dir);
            // Done before the wrapper is created or called, so native libraries it loads by name
            // are looked up in the subfolder next to the plugin assembly.
            LibCashReg.SetDllDirectory(libFolderPath);
            PluginContext.Log.Debug($"ObvoVel.ctor :: External DLL path set : .\\{win_dir}\\");
            GarmeFenWrapper.SetPaths(libFolderPath, win_dir);

            GarmeFenWrapper garmeFenWrapper = new GarmeFenWrapper();
            // Builds a connection-test request and runs it on the terminal straight away; whether
            // Error is set decides which message the cashier sees.
            External.JSON.RunOperationOnTerminalClass runOperationOnTerminalClass = garmeFenWrapper.RunOperationOnTerminal(garmeFenWrapper.RunOperationOnTerminalSimple(EnumOperationOnTerminal.TestConnection));
            if (runOperationOnTerminalClass.Error != null)
            {
                PluginContext.Log.Error($"GarmeFen error ({runOperationOnTerminalClass.Error.Code}) {runOperationOnTerminalClass.Error.Message}");
                // Only this error code also shows an on-screen error for 30 seconds; every other
                // error is just logged.
                if (runOperationOnTerminalClass.Error.Code == -32001)
                    PluginContext.Operations.AddErrorMessage(Language.NoConnectionWithPinpad, PluginHelpers.PaymentSystemName, TimeSpan.FromSeconds(30));

            }
            else
            {
                PluginContext.Operations.AddNotificationMessage(Language.ConnectionWithPinpadEstablished, PluginHelpers.PaymentSystemName, TimeSpan.FromSeconds(30));
                // The clock is set only after a successful test, and the returned answer is not
                // used.
                garmeFenWrapper.RunOperationOnTerminal(garmeFenWrapper.SetDatetime());
            }

            // Stored in the static property so the menu and shift-closing handlers reach this same
            // instance.
            garmeFenPaymentProcessor = new GarmeFenPaymentProcessor();
            subscribtions = new Stack<IDisposable>();

            try
            {
                // Pushed first, so Dispose releases it last.
                subscribtions.Push(PluginContext.Operations.RegisterPaymentSystem(garmeFenPaymentProcessor, false));
                PluginContext.Log.Info($"{garmeFenPaymentProcessor.PaymentSystemName} registred.");
                
                // The shift-closing hook is subscribed only when this setting is on; its default
                // value is False.
                if(Settings.Default.ReconciliationOnCloseShiftIiko)
                {
                    PluginContext.Log.Warn("Reconciliation on close iiko shift enabled.");
                    subscribtions.Push(
                        PluginContext.Notifications.CafeSessionClosing.Subscribe(CafeSessionClosing));
                }

                // The host calls AddButtonToPluginsMenu with its view manager when this plugin's
                // menu button is used.
                subscribtions.Push(PluginContext.Operations.AddButtonToPluginsMenu(
                    PluginHelpers.PaymentSystemName,
                    AddButtonToPluginsMenu));

                // Keeps thread cultures in step with the host's language changes; Item1 is passed
                // as the culture and Item2 as the UI culture.
                subscribtions.Push(PluginContext.Notifications.CurrentCultureChanged.Subscribe(
                    x =>
                    {
                        ReinitializeCulture(x.Item1, x.Item2);
                    }));
                PluginContext.Log.Info("Subscribtions finished");

                PluginContext.Log.Info($"{PluginHelpers.PaymentSystemName} initialized.");
            }
            catch (LicenseRestrictionException ex)
            {
                // Either caught exception ends the constructor early; subscriptions already pushed
                // stay on the stack for Dispose, and the success line below is skipped.
                PluginContext.Log.Warn(ex.Message);
                return;
            }
            catch (PaymentSystemRegistrationException ex)
            {
                PluginContext.Log.Warn($"Payment system '{garmeFenPaymentProcessor.PaymentSystemKey}': '{garmeFenPaymentProcessor.PaymentSystemName}' wasn't registered. Reason: {ex.Message}");
                return;
            }

            // paymentType is looked up at this moment, so the id prints as empty when no matching
            // external payment type exists.
            PluginContext.Log.Info($"Payment system '{garmeFenPaymentProcessor.PaymentSystemKey}': '{garmeFenPaymentProcessor.PaymentSystemName}' {paymentType?.Id} was successfully registered on server.");
        }

        /// <summary>
        /// Called with no arguments from the constructor, it takes both cultures from the host
        /// terminal settings; the culture-change notification passes them in. Setting the default
        /// thread cultures as well makes threads that have not set their own culture, such as pool
        /// threads used by the window, use the same language.
        /// </summary>
        private void ReinitializeCulture(CultureInfo culture = null, CultureInfo uiCulture = null)
        {
            if (culture == null && uiCulture == null)
            {
                var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
                culture = hostTerminalSettings.Culture;
                uiCulture = hostTerminalSettings.UICulture;
            }

            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        }

        public void Dispose()
        {
            if (subscribtions.Any())
            {
                foreach (var subscription in subscribtions)
                {
                    try
                    {
                        // Each subscription is disposed in its own try, so a RemotingException
                        // from one does not stop the rest; other exception types still propagate.
                        subscription.Dispose();
                    }
                    catch (RemotingException)
                    {
                        //Front can dispose some subscriptions before us
                        //Marshaling subscribtion is also disposed
                        //? Notification is received => access to Execute is marshaled
                        //=> marshaling is already disposed=> we have exception
                    }
                }
            }

            PluginContext.Log.Info($"{PluginHelpers.PaymentSystemName} finished.");
        }

        public static GarmeFenPaymentProcessor garmeFenPaymentProcessor { get; set; }
        /// <summary>
        /// Recomputed on each read. It returns the first external payment type whose payment system
        /// key equals PluginHelpers.PaymentSystemKey, or null when there is none.
        /// </summary>
        public static IPaymentType paymentType
            =>
                PluginContext.Operations.GetPaymentTypes().FirstOrDefault(
                    pType => pType.Kind == PaymentTypeKind.External
                             && PluginContext.Operations.GetPaymentSystemKey(pType) ==
                             PluginHelpers.PaymentSystemKey);

        /// <summary>
        /// Gives the chooser popup each menu item's Name as its display text.
        /// </summary>
        private readonly Func<GarmeFenMenu, string> menuSelectPluginMenu = item => item.Name;

        /// <summary>
        /// Shows the menu chooser and runs the chosen terminal operation in the processor's dialog;
        /// a null result from the popup does nothing.
        /// </summary>
        private void AddButtonToPluginsMenu((IViewManager viewManager, IReceiptPrinter) obj)
        {
            var result = obj.viewManager.ShowChooserPopup(Language.SelectMenu, GarmeFenMenu.PluginScreenMenu, menuSelectPluginMenu, null);
            if (result != null)
            {
                switch (result.Id)
                {
                    // These ids must match the ones in GarmeFenMenu.PluginScreenMenu; an id with no
                    // case here does nothing.
                    case 10001:
                        garmeFenPaymentProcessor.ShowDialogToTransaction(EnumOperationOnTerminal.ShortReport);
                        break;
                    case 10002:
                        garmeFenPaymentProcessor.ShowDialogToTransaction(EnumOperationOnTerminal.FullReport);
                        break;
                    case 10003:
                        garmeFenPaymentProcessor.ShowDialogToTransaction(EnumOperationOnTerminal.SetDateTime);
                        break;
                    case 10004:
                        garmeFenPaymentProcessor.ShowDialogToTransaction(EnumOperationOnTerminal.Reconciliation);
                        break;
                }
            }
        }

        /// <summary>
        /// On the host's shift-closing notification, runs a short report and then a reconciliation,
        /// one call after the other.
        /// </summary>
        private void CafeSessionClosing((IReceiptPrinter, IViewManager) cafeSessionClosing)
        {
            garmeFenPaymentProcessor.ShowDialogToTransaction(EnumOperationOnTerminal.ShortReport);

            garmeFenPaymentProcessor.ShowDialogToTransaction(EnumOperationOnTerminal.Reconciliation);
        }
    }
}
