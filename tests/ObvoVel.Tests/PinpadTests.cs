/*
 * Runs purchases, refunds, cancels, reversals, reports and a connection test through
 * GarmeFenWrapper, and checks the answers, the order of statuses and the printed slips. xUnit
 * builds a new instance for each test, so each test gets its own PlainHost, its own temp folder
 * with a terminal config, and empty status and slip lists fed by the wrapper's events. A request
 * built by the wrapper is sent with RunOperationOnTerminal; Run and Answer then require that there
 * is no error and read the params as a PaymentAnswerParameters. Dispose deletes the folder after
 * each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.ObvoVel.External;
using Resto.Front.Api.ObvoVel.External.Enums;
using Resto.Front.Api.ObvoVel.External.JSON;
using Xunit;

namespace Resto.Front.Api.ObvoVel.Tests
{
    /// <summary>
    /// Each pinpad exchange as GarmeFenWindow runs it, against the libcashreg stand-in.
    /// </summary>
    public class PinpadTests : IDisposable
    {
        /// <summary>
        /// Start also points PluginContext at this host, replacing whatever an earlier test set.
        /// </summary>
        private readonly PlainHost host = PlainHost.Start();
        /// <summary>
        /// Each test gets its own folder, so the config files of different tests never collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly List<EnumOperationStatuses> statuses = new List<EnumOperationStatuses>();
        private readonly List<string> slips = new List<string>();
        private readonly GarmeFenWrapper wrapper;

        public PinpadTests()
        {
            Directory.CreateDirectory(folder);
            // The TerminalId written here is the value that the answers later report back as
            // TerminalId.
            File.WriteAllText(Path.Combine(folder, "cashreg_config.ini"), "[Terminal]\nTerminalId=T0012345\n");
            // en-US has two currency decimal digits, so amounts go out in hundredths whatever the
            // machine's culture is: 12.34 becomes 1234.
            host.Culture = CultureInfo.GetCultureInfo("en-US");
            GarmeFenWrapper.SetPaths(folder, "win10_64");
            wrapper = new GarmeFenWrapper();
            // Closes the batch that earlier tests left.
            wrapper.RunOperationOnTerminal(wrapper.RunOperationOnTerminalSimple(EnumOperationOnTerminal.Reconciliation));
            // The subscriptions come after the reconciliation above, so its statuses and slips are
            // not counted by the tests.
            wrapper.StatusPointerEvent += statuses.Add;
            wrapper.PrintPointerEvent += slips.Add;
        }

        /// <summary>
        /// Runs after each test; the true argument deletes the config file along with the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(folder, true);

        private PaymentAnswerParameters Run(RunOperationOnTerminalClass request) => Answer(wrapper.RunOperationOnTerminal(request));

        /// <summary>
        /// Fails the test on any error in the reply before reading its params.
        /// </summary>
        private static PaymentAnswerParameters Answer(RunOperationOnTerminalClass answer)
        {
            Assert.Null(answer.Error);
            return answer.ParamsJToken.ToObject<PaymentAnswerParameters>();
        }

        [Fact]
        public void StartTestsTheConnectionAndSyncsTheClock()
        {
            // TestConnection has no answer params to read, so only its error is checked; the
            // SetDatetime answer must carry code 0.
            Assert.Null(wrapper.RunOperationOnTerminal(wrapper.RunOperationOnTerminalSimple(EnumOperationOnTerminal.TestConnection)).Error);
            Assert.Equal("0", Run(wrapper.SetDatetime()).Code);

            // Without the config file, the exchange is expected to come back with an error code
            // rather than throw.
            File.Delete(Path.Combine(folder, "cashreg_config.ini"));
            var answer = wrapper.RunOperationOnTerminal(wrapper.RunOperationOnTerminalSimple(EnumOperationOnTerminal.TestConnection));
            Assert.Equal(-32001, answer.Error.Code);
        }

        [Fact]
        public void PurchaseSendsMinorUnitsAndReturnsTheApprovedAnswer()
        {
            // Amount goes out as a string of minor units: 12.34 times 100 is 1234, with Exp 2
            // taken from the culture's decimal digits.
            var request = wrapper.Purchase(12.34m);
            Assert.Equal("{\"Amount\":\"1234\",\"Currency\":{\"Code\":643,\"Name\":\"RUB\",\"Exp\":\"2\"},\"Operation\":\"Purchase\"}",
                request.ParamsJToken.ToString(Formatting.None));
            // A third decimal place is dropped: 12.345 gives 1234, not 1235. This request is only
            // built and never sent, so it adds no slip.
            Assert.Equal("1234", wrapper.Purchase(12.345m).ParamsJToken["Amount"].ToString());

            var answer = Run(request);

            Assert.Equal("0", answer.Code);
            Assert.Matches("^[0-9]{12}$", answer.Rrn);
            Assert.Matches(@"^\d+\*+\d{4}$", answer.Pan);
            Assert.Equal(("1234", "T0012345", EnumOperations.Purchase), (answer.Amount, answer.TerminalId, answer.Operation));
            // An approved purchase is expected to report exactly these seven statuses, in this
            // order.
            Assert.Equal(new[] { EnumOperationStatuses.OperationStarted, EnumOperationStatuses.PaymentMethodSelection, EnumOperationStatuses.Connection,
                EnumOperationStatuses.Request, EnumOperationStatuses.Response, EnumOperationStatuses.Success, EnumOperationStatuses.OperationFinished }.ToList(), statuses);
            // The one slip shows the amount back in major units with the currency name, and
            // carries the answer's RRN.
            Assert.Contains("12.34 RUB", Assert.Single(slips));
            Assert.Contains(answer.Rrn, slips[0]);

            // With zero decimal digits there is no scaling: 1234 stays 1234 instead of 123400.
            var noDigits = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            noDigits.NumberFormat.CurrencyDecimalDigits = 0;
            host.Culture = noDigits;
            Assert.Equal("1234", wrapper.Purchase(1234m).ParamsJToken["Amount"].ToString());
        }

        [Fact]
        public void AbortOnThePinpadDeclinesThePurchase()
        {
            // Turning ContinueTransaction off once the payment method is being chosen is expected
            // to abort the purchase. It is a static member, set on the type and not on this
            // wrapper.
            wrapper.StatusPointerEvent += status =>
            {
                if (status == EnumOperationStatuses.PaymentMethodSelection)
                    GarmeFenWrapper.ContinueTransaction = false;
            };

            // An aborted purchase answers code 1 and prints nothing.
            Assert.Equal("1", Run(wrapper.Purchase(5m)).Code);
            Assert.Contains(EnumOperationStatuses.Aborted, statuses);
            Assert.Empty(slips);

            // A disposed wrapper's callbacks stay with the library and answer abort.
            new GarmeFenWrapper().Dispose();
            // Collects the unreferenced wrapper and runs any finalizers, so the next purchase runs
            // after that disposed wrapper is gone.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal("1", Run(wrapper.Purchase(5m)).Code);
        }

        [Fact]
        public void RefundAndCancelNeedAnOpenPurchase()
        {
            // Refunding the full purchase by its RRN succeeds once. A second refund of the same
            // RRN answers code 1 with host code 12, and an RRN that no purchase has answers 1.
            var purchase = Run(wrapper.Purchase(10m));
            Assert.Equal("0", Run(wrapper.Refund(10m, purchase.Rrn)).Code);
            var again = Run(wrapper.Refund(10m, purchase.Rrn));
            Assert.Equal(("1", "12"), (again.Code, again.HostRc));
            Assert.Equal("1", Run(wrapper.Refund(1m, "000000000000")).Code);

            var second = Run(wrapper.Purchase(5m));
            // A cancel must name the purchase's exact amount: 6 against a purchase of 5 fails, and
            // 5 succeeds.
            Assert.Equal("1", Run(wrapper.Cancel(6m, second.Rrn)).Code);
            Assert.Equal("0", Run(wrapper.Cancel(5m, second.Rrn)).Code);

            Run(wrapper.Purchase(7m));
            // ReversalLast goes to Answer, not Run: the wrapper sends it itself and returns the
            // reply. It reverses the last purchase, 7, which is 700 in minor units; a second
            // reversal finds nothing left and answers 1.
            var reversal = Answer(wrapper.ReversalLast());
            Assert.Equal(("0", "700", EnumOperations.ReversalLast), (reversal.Code, reversal.Amount, reversal.Operation));
            Assert.Equal("1", Answer(wrapper.ReversalLast()).Code);
        }

        [Fact]
        public void ReportsCarryTheBatchTotalsAndReconciliationClosesIt()
        {
            // The batch gets purchases of 12.34 and 1 and a refund of the 1, so the totals read 2
            // purchases for 13.34 and 1 refund for 1.00. Clear then drops their slips, so only
            // report slips are counted.
            Run(wrapper.Purchase(12.34m));
            var purchase = Run(wrapper.Purchase(1m));
            Run(wrapper.Refund(1m, purchase.Rrn));
            slips.Clear();

            foreach (var report in new[] { EnumOperationOnTerminal.ShortReport, EnumOperationOnTerminal.FullReport, EnumOperationOnTerminal.Reconciliation })
            {
                Assert.Equal("0", Run(wrapper.RunOperationOnTerminalSimple(report)).Code);
            }
            // This short report comes after the reconciliation; the fourth slip's zero counts show
            // that reconciliation emptied the batch.
            Run(wrapper.RunOperationOnTerminalSimple(EnumOperationOnTerminal.ShortReport));

            Assert.Equal(4, slips.Count);
            Assert.All(slips.Take(3), slip => Assert.Contains("Purchase: 2, 13.34 RUB\nRefund: 1, 1.00 RUB\n", slip));
            // Only the full report, the second slip, lists single transactions with their RRN.
            Assert.Contains($"Purchase RRN {purchase.Rrn} 1.00 RUB", slips[1]);
            Assert.Contains("Purchase: 0, 0 \nRefund: 0, 0 \n", slips[3]);
        }

        [Fact]
        public void AnEmptyMethodInTheReplyReadsAsUnknown()
        {
            // An empty method name, under either key casing, is expected to read as Unknown rather
            // than fail deserialization.
            Assert.Equal(EnumOperationOnTerminal.Unknown, JsonConvert.DeserializeObject<RunOperationOnTerminalClass>("{\"method\":\"\"}").Method);
            Assert.Equal(EnumOperationOnTerminal.Unknown, JToken.Parse("{\"Method\":\"\"}").ToObject<PaymentAnswerParameters>().Method);
        }
    }
}
