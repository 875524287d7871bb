/*
 * Runs one terminal operation in a window and hands its outcome back through public fields. A
 * constructor picks either a payment operation with sum and RRN or a plain terminal operation,
 * which sets isMethodOperation. Once the content is first rendered, initialize moves to a pool
 * thread. There it creates the wrapper, wires its status and print events, builds and runs the
 * request, parses payment answers and sets WindowResult. The collected slip text is then printed
 * on the UI thread and the window closes; the caller reads WindowResult,
 * RunOperationOnTerminalClassResult and slipText afterwards. The abort button only clears the
 * wrapper's static ContinueTransaction flag.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.ObvoVel.Resources;
using Resto.Front.Api.ObvoVel.External;
using Resto.Front.Api.ObvoVel.External.Enums;
using Resto.Front.Api.ObvoVel.External.JSON;

namespace Resto.Front.Api.ObvoVel.WpfWindow
{
    /// <summary>
    /// Логика взаимодействия для GarmeFenWindow.xaml
    /// </summary>
    public partial class GarmeFenWindow : Window
    {
        /// <summary>
        /// Created new in initialize; its status and print events feed this window's text and
        /// slipText.
        /// </summary>
        private GarmeFenWrapper garmeFenWrapper;
        /// <summary>
        /// The request built from the constructor parameters and passed to RunOperationOnTerminal.
        /// </summary>
        private RunOperationOnTerminalClass RunOperationOnTerminalClass;
        /// <summary>
        /// The terminal's answer for the caller; null when the call returned nothing or the worker
        /// task faulted.
        /// </summary>
        public RunOperationOnTerminalClass RunOperationOnTerminalClassResult;
        private EnumOperations EnumOperations;
        private EnumOperationOnTerminal EnumOperationOnTerminal;
        /// <summary>
        /// Read by the caller after Close; see the decision in initialize.
        /// </summary>
        public bool WindowResult;
        private decimal Sum;
        /// <summary>
        /// Chooses which of the two operation fields above is used; only the terminal-operation
        /// constructor sets it to true.
        /// </summary>
        private bool isMethodOperation;
        private string RRN; //при возврате
        /// <summary>
        /// Collects the text from every print event; it is printed once before closing and stays
        /// readable by the caller.
        /// </summary>
        public string slipText = string.Empty;

        #region Инициализация окна
        public GarmeFenWindow()
        {
            InitializeComponent();
            tblStatusMessage.Text = string.Empty;
            // Abort stays disabled until initialize has created the wrapper and attached its
            // events.
            this.buttonStatus(false);
        }

        //инициализация окна для операций продажи, возврата, отмены возврата, отмены продажи
        public GarmeFenWindow(EnumOperations enumOperations, decimal sum = 0, string rrn = "") : this()
        {
            EnumOperations = enumOperations;
            Sum = sum;
            // The RRN is sent with both refund and cancel requests.
            RRN = rrn;
        }

        //инициализация окна для операций закрытия смены и дня
        public GarmeFenWindow(EnumOperationOnTerminal enumOperationOnTerminal) : this()
        {
            EnumOperationOnTerminal = enumOperationOnTerminal;
            isMethodOperation = true;
        }

        //Кнопка прерывания transaction
        private void buttonStatus(bool status)
        {
            // Goes through the Dispatcher so it can be called from the worker thread as well as
            // from event handlers.
            Dispatcher.Invoke(
                () =>
                {
                    btnAbortTransaction.IsEnabled = status;
                },
                System.Windows.Threading.DispatcherPriority.Background);
        }

        private void btnAbortTransaction_Click(object sender, RoutedEventArgs e)
        {
            // This static flag is the only abort signal sent to the wrapper; the handler does not
            // wait for the terminal call to stop.
            GarmeFenWrapper.ContinueTransaction = false;

            this.Dispatcher.Invoke(() =>
            {
                tblStatusMessage.Text = global::Resto.Front.Api.ObvoVel.Resources.Language.OperationCanceledOnIikoFront;
            });
        }

        //Инициализация окна завершения операции
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Runs after the content is first rendered. initialize returns at its first await,
            // which leaves the UI thread free for the worker's Dispatcher.Invoke calls.
            this.initialize();
        }
        #endregion

        #region Обработка запросов и возврата результата
        /// <summary>
        /// All terminal work runs on a pool thread, and every UI change goes back through
        /// Dispatcher.Invoke. The order matters: events are attached before the request runs,
        /// WindowResult is set before printing, and Close comes last.
        /// </summary>
        private async void initialize()
        {
            await Task.Run(() =>
            {
                this.buttonStatus(false);
                garmeFenWrapper = new GarmeFenWrapper();
                garmeFenWrapper.StatusPointerEvent += GarmeFenWrapper_StatusPointerEvent;
                garmeFenWrapper.PrintPointerEvent += GarmeFenWrapper_PrintPointerEventList;

                // Reset before the call, so the caller sees null unless an answer arrives.
                RunOperationOnTerminalClassResult = null;

                // Abort is enabled only once the wrapper and its event handlers exist.
                this.buttonStatus(true);

                this.Dispatcher.Invoke(() =>
                {
                    tblOperationName.Text = isMethodOperation ?
                                            PluginHelpers.ConvertMethodType(EnumOperationOnTerminal) :
                                            PluginHelpers.ConvertOperationType(EnumOperations);
                    // Terminal operations show a wait message at once; payment operations start
                    // blank and get their text from status events.
                    tblStatusMessage.Text = isMethodOperation ?
                                            global::Resto.Front.Api.ObvoVel.Resources.Language.PleaseWait :
                                            string.Empty;
                });

                //сохраняем входящие параметры
                if (isMethodOperation)
                {
                    // SetDateTime has its own request builder; every other terminal operation uses
                    // the generic one.
                    if (EnumOperationOnTerminal == EnumOperationOnTerminal.SetDateTime)
                    {
                        RunOperationOnTerminalClass = garmeFenWrapper.SetDatetime();
                    }
                    else
                    {
                        RunOperationOnTerminalClass = garmeFenWrapper.RunOperationOnTerminalSimple(EnumOperationOnTerminal);
                    }
                    
                }
                else
                {
                    // An operation with no case here leaves the request field unchanged (null on a
                    // first run) when it is passed on below.
                    switch (EnumOperations)
                    {
                        case EnumOperations.Purchase:
                            RunOperationOnTerminalClass = garmeFenWrapper.Purchase(Sum);
                            break;
                        case EnumOperations.Refund:
                            RunOperationOnTerminalClass = garmeFenWrapper.Refund(Sum, RRN);
                            break;
                        case (EnumOperations.Cancel):
                            RunOperationOnTerminalClass = garmeFenWrapper.Cancel(Sum, RRN);
                            break;
                    }

                }

                PluginContext.Log.Debug($"Start request to libcashreg.dll");
                // Blocks the worker thread until the terminal call returns.
                RunOperationOnTerminalClassResult = garmeFenWrapper.RunOperationOnTerminal(RunOperationOnTerminalClass);
                PluginContext.Log.Debug($"Request to libcashreg.dll completed.");

                PluginContext.Log.Debug($"Invoke after libcashreg.dll completed. isMethodOperation:{isMethodOperation}");

                if (isMethodOperation)
                {
                    PluginContext.Log.Debug($"isMethodOperation:{isMethodOperation}");
                }
                else
                {
                    PluginContext.Log.Debug($"isMethodOperation:{isMethodOperation}");
                    // Only payment answers are parsed, and only when their params came back as a
                    // JSON object; otherwise ParamsAnswer is left as the wrapper set it.
                    if (RunOperationOnTerminalClassResult?.ParamsJToken?.Type == JTokenType.Object)
                    {
                        PluginContext.Log.Debug($"RunOperationOnTerminalClassResult parsing.");
                        RunOperationOnTerminalClassResult.ParamsAnswer = RunOperationOnTerminalClassResult.ParamsJToken.ToObject<PaymentAnswerParameters>();
                        PluginContext.Log.Debug($"RunOperationOnTerminalClassResult parsed.");
                    }
                }

                PluginContext.Log.Debug($"Prefinish window.");
                if (RunOperationOnTerminalClassResult != null)
                {
                    // Example: Code "1" gives false, while any other code, such as "0", gives
                    // true. An answer with no ParamsAnswer, as after a terminal operation, also
                    // gives true.
                    if (RunOperationOnTerminalClassResult?.ParamsAnswer?.Code.Equals("1") != true)
                    {
                        WindowResult = true;
                    }
                    else
                    {
                        WindowResult = false;
                    }
                }
                else
                {
                    WindowResult = false;
                }
                // Printing runs on the UI thread whatever WindowResult is, and an empty slip
                // prints nothing; Close follows, so the caller resumes only after printing.
                this.Dispatcher.Invoke(() =>
                {
                    tblStatusMessage.Text = PluginHelpers.ConvertStatus(EnumOperationStatuses.Printing);
                    if (!string.IsNullOrEmpty(slipText))
                    {
                        PluginHelpers.PrintData(slipText);
                    }

                    PluginContext.Log.Debug($"Closing window.");
                    Close();
                });
            }).ContinueWith(task =>
            {
                // A failure in the terminal call or in parsing its answer closes the window with
                // no result, so the caller reports a failed operation.
                if (task.IsFaulted)
                {
                    // GetBaseException unwraps the AggregateException from Task.Run so the log
                    // shows the original message.
                    PluginContext.Log.Error($"Operation on the terminal failed: {task.Exception.GetBaseException().Message}");
                    // Resetting both fields here also undoes a WindowResult of true set before a
                    // later step, such as printing, threw.
                    RunOperationOnTerminalClassResult = null;
                    WindowResult = false;
                    // This continuation may run off the UI thread, so Close is sent through the
                    // Dispatcher.
                    this.Dispatcher.Invoke(() => Close());
                }
            });
        }

        /// <summary>
        /// Serializes appends to slipText from print events.
        /// </summary>
        private object slipTextLock = new object();

        //Получение данных для печати
        private void GarmeFenWrapper_PrintPointerEventList(string text)
        {
            PluginContext.Log.Debug($"GarmeFenWrapper_PrintPointerEventList started.");
            lock (slipTextLock)
            {
                // Each piece is followed by two "\n\r" pairs, so consecutive slips are separated
                // by a gap.
                slipText += text + "\n\r\n\r";
            }

            PluginContext.Log.Debug($"GarmeFenWrapper_PrintPointerEventList finished.");
        }

        //Получение статуса операции
        private void GarmeFenWrapper_StatusPointerEvent(EnumOperationStatuses status)
        {
            PluginContext.Log.Debug($"GarmeFenWrapper_StatusPointerEvent started.");
            Dispatcher.Invoke(() =>
            {
                tblStatusMessage.Text = PluginHelpers.ConvertStatus(status);
                // Request, response, connection, printing and finished statuses disable abort;
                // every other status enables it.
                switch (status)
                {
                    case EnumOperationStatuses.Request:
                    case EnumOperationStatuses.Response:
                    case EnumOperationStatuses.Connection:
                    case EnumOperationStatuses.Printing:
                    case EnumOperationStatuses.OperationFinished:
                        {
                            this.buttonStatus(false);
                        }
                        break;

                    default:
                        {
                            this.buttonStatus(true);
                        }
                        break;
                }
            });
            PluginContext.Log.Debug($"GarmeFenWrapper_StatusPointerEvent finished.");
        }
        #endregion
    }
}
