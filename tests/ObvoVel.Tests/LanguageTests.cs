/*
 * Checks, once for English and once for Russian, that every user-facing text the plugin builds
 * comes out in the current UI culture: the operation statuses, the operation and report names, the
 * plugin screen menu and each string property of Language. The culture is switched on the test's
 * thread for the run and put back afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.ObvoVel.External;
using Resto.Front.Api.ObvoVel.External.Enums;
using Resto.Front.Api.ObvoVel.Resources;
using Xunit;

namespace Resto.Front.Api.ObvoVel.Tests
{
    public class LanguageTests
    {
        [Theory]
        [InlineData("en",
            new[] { "Operation on the pinpad", "Select the currency", "Enter the amount on the pinpad", "Insert or tap the card",
                    "Cardholder verification", "Connecting to the bank host", "Sending the request to the bank host",
                    "Response from the bank host", "Operation cancelled", "Operation failed", "Operation completed",
                    "Operation timed out", "Pinpad operation finished", "Unknown status", "Printing..." },
            new[] { "Short report", "Full report", "Date and time sync", "Reconciliation", "Purchase", "Refund", "Cancel" },
            new[] { "Print the short report", "Print the full report", "Sync the date and time", "Reconciliation" })]
        [InlineData("ru",
            new[] { "Операция на пинпаде", "Выберите валюту", "Введите сумму на пинпаде", "Вставьте или приложите карту",
                    "Проверка держателя карты", "Соединение с банком", "Отправка запроса в банк", "Ответ от банка",
                    "Операция отменена", "Операция не выполнена", "Операция выполнена", "Время операции истекло",
                    "Операция на пинпаде завершена", "Неизвестный статус", "Печать..." },
            new[] { "Краткий отчёт", "Полный отчёт", "Синхронизация даты и времени", "Сверка итогов", "Оплата", "Возврат", "Отмена" },
            new[] { "Печать краткого отчёта", "Печать полного отчёта", "Синхронизировать дату и время", "Сверка итогов" })]
        public void TextsComeOutInTheTerminalLanguage(string culture, string[] statuses, string[] operations, string[] menu)
        {
            // Kept so the finally block can restore it; without that, later tests on the same
            // thread would run in this case's culture.
            var uiCulture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
            try
            {
                // Enum.GetValues returns the values sorted by their numeric value, so the statuses
                // array must hold the fifteen texts in that same order.
                var allStatuses = (EnumOperationStatuses[])Enum.GetValues(typeof(EnumOperationStatuses));
                Assert.Equal(statuses, allStatuses.Select(PluginHelpers.ConvertStatus));
                // The number 99 cast to the enum is expected to read as the fourteenth text, the
                // unknown-status one.
                Assert.Equal(statuses[13], PluginHelpers.ConvertStatus((EnumOperationStatuses)99));

                // Only the four report operations are translated here; the first four names of
                // each case belong to them.
                Assert.Equal(operations.Take(4), new[] { EnumOperationOnTerminal.ShortReport, EnumOperationOnTerminal.FullReport,
                    EnumOperationOnTerminal.SetDateTime, EnumOperationOnTerminal.Reconciliation }.Select(PluginHelpers.ConvertMethodType));
                // Transaction is expected to stay as this English word in both cultures.
                Assert.Equal("Transaction", PluginHelpers.ConvertMethodType(EnumOperationOnTerminal.Transaction));
                // The last three names cover the payment operations, and ReversalLast is expected
                // to give an empty string in both cultures.
                Assert.Equal(operations.Skip(4).Concat(new[] { "" }), new[] { EnumOperations.Purchase, EnumOperations.Refund,
                    EnumOperations.Cancel, EnumOperations.ReversalLast }.Select(PluginHelpers.ConvertOperationType));

                // Menu ids are the same in every culture; only the names change.
                Assert.Equal(new[] { 10001, 10002, 10003, 10004 }, GarmeFenMenu.PluginScreenMenu.Select(item => item.Id));
                Assert.Equal(menu, GarmeFenMenu.PluginScreenMenu.Select(item => item.Name));

                // Reads each string property of Language as a static, with a null target, and
                // fails with the name of the first one that is null or empty in this culture.
                Assert.All(typeof(Language).GetProperties().Where(property => property.PropertyType == typeof(string)),
                    property => Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name));
                // This only checks that the bank code is put into the text, not where it goes.
                Assert.Contains("05", string.Format(Language.PaymentActionFailedWithBankCode, "05"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }
    }
}
