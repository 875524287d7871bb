/*
 * Checks that PluginHelpers.PrintData sends slip text to the receipt cheque printer as a doc of f0
 * lines, and that it only logs an error when there is no such printer. Also checks that Log.Debug
 * writes at info level. Each test starts its own PlainHost and reads back what reached it.
 */
using System.Linq;
using Xunit;

namespace Resto.Front.Api.ObvoVel.Tests
{
    public class PrintingAndLoggingTests
    {
        [Fact]
        public void PrintDataSendsTheSlipLinesToTheReceiptPrinter()
        {
            var host = PlainHost.Start();
            string a40 = new string('a', 40), b50 = new string('b', 50), c64 = new string('c', 64);

            // Mixes a newline and a carriage return plus newline. The test expects the
            // 40-character line whole, the 50- and 64-character lines cut at 32 characters, and an
            // empty line after the 50-character one.
            PluginHelpers.PrintData($"{a40}\n{b50}\r\n{c64}");

            var document = Assert.Single(host.ReceiptChequePrinter.Documents);
            Assert.Empty(host.BillPrinter.Documents);
            Assert.Equal("doc", document.Markup.Name);
            Assert.Equal(new[] { a40, b50.Substring(0, 32), b50.Substring(32), "", c64.Substring(0, 32), c64.Substring(32) },
                document.Markup.Elements("f0").Select(line => line.Value));
        }

        [Fact]
        public void PrintDataWithoutAPrinterOnlyLogsAnError()
        {
            var host = PlainHost.Start();
            // With no receipt cheque printer set, the bill printer is not used in its place.
            host.ReceiptChequePrinter = null;

            PluginHelpers.PrintData("slip");

            // The expected line is PlainHost's ERROR prefix followed by the plugin's message.
            Assert.Contains("ERROR Printer not configured.", host.LogLines);
            Assert.Empty(host.BillPrinter.Documents);
        }

        [Fact]
        public void DebugWritesAtInfoLevelWhileDebugModeIsOn()
        {
            var host = PlainHost.Start();

            // A string goes out as given after the (DEBUG) prefix; an object is written as JSON
            // after the calling method, the file name and the line.
            PluginContext.Log.Debug("text");
            PluginContext.Log.Debug(new { Code = 1 });

            Assert.Equal("INFO (DEBUG) text", host.LogLines[0]);
            Assert.StartsWith("INFO (DEBUG) DebugWritesAtInfoLevelWhileDebugModeIsOn (file:PrintingAndLoggingTests.cs , line", host.LogLines[1]);
            Assert.EndsWith("::\n{\"Code\":1}", host.LogLines[1]);
        }
    }
}
