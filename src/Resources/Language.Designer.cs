namespace Resto.Front.Api.ObvoVel.Resources
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Language
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Language()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resto.Front.Api.ObvoVel.Resources.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ConnectionWithPinpadEstablished => ResourceManager.GetString("ConnectionWithPinpadEstablished", resourceCulture);

        public static string EnumCheckCardHolder => ResourceManager.GetString("EnumCheckCardHolder", resourceCulture);

        public static string EnumConnectionToHost => ResourceManager.GetString("EnumConnectionToHost", resourceCulture);

        public static string EnumEnterAmountOnPinpad => ResourceManager.GetString("EnumEnterAmountOnPinpad", resourceCulture);

        public static string EnumInsertCard => ResourceManager.GetString("EnumInsertCard", resourceCulture);

        public static string EnumOperationCanceled => ResourceManager.GetString("EnumOperationCanceled", resourceCulture);

        public static string EnumOperationCompleted => ResourceManager.GetString("EnumOperationCompleted", resourceCulture);

        public static string EnumOperationFailed => ResourceManager.GetString("EnumOperationFailed", resourceCulture);

        public static string EnumOperationOnPinpad => ResourceManager.GetString("EnumOperationOnPinpad", resourceCulture);

        public static string EnumOperationTimedout => ResourceManager.GetString("EnumOperationTimedout", resourceCulture);

        public static string EnumPinpadOperationCompleted => ResourceManager.GetString("EnumPinpadOperationCompleted", resourceCulture);

        public static string EnumRequestToHost => ResourceManager.GetString("EnumRequestToHost", resourceCulture);

        public static string EnumResponseFromHost => ResourceManager.GetString("EnumResponseFromHost", resourceCulture);

        public static string EnumSelectCurrency => ResourceManager.GetString("EnumSelectCurrency", resourceCulture);

        public static string EnumUnknowStatus => ResourceManager.GetString("EnumUnknowStatus", resourceCulture);

        public static string FunctionNotRealized => ResourceManager.GetString("FunctionNotRealized", resourceCulture);

        public static string NoConnectionWithPinpad => ResourceManager.GetString("NoConnectionWithPinpad", resourceCulture);

        public static string OperationCancel => ResourceManager.GetString("OperationCancel", resourceCulture);

        public static string OperationCanceledOnIikoFront => ResourceManager.GetString("OperationCanceledOnIikoFront", resourceCulture);

        public static string OperationPurchase => ResourceManager.GetString("OperationPurchase", resourceCulture);

        public static string OperationRefund => ResourceManager.GetString("OperationRefund", resourceCulture);

        public static string PaymentActionFailedWithBankCode => ResourceManager.GetString("PaymentActionFailedWithBankCode", resourceCulture);

        public static string PleaseWait => ResourceManager.GetString("PleaseWait", resourceCulture);

        public static string PrintFullReport => ResourceManager.GetString("PrintFullReport", resourceCulture);

        public static string Printing => ResourceManager.GetString("Printing", resourceCulture);

        public static string PrintSimpleReport => ResourceManager.GetString("PrintSimpleReport", resourceCulture);

        public static string Reconciliation => ResourceManager.GetString("Reconciliation", resourceCulture);

        public static string RefundFromClosedSessionForbidden => ResourceManager.GetString("RefundFromClosedSessionForbidden", resourceCulture);

        public static string ReportFull => ResourceManager.GetString("ReportFull", resourceCulture);

        public static string ReportShort => ResourceManager.GetString("ReportShort", resourceCulture);

        public static string ReportTimeSync => ResourceManager.GetString("ReportTimeSync", resourceCulture);

        public static string SelectMenu => ResourceManager.GetString("SelectMenu", resourceCulture);

        public static string ShortReport => ResourceManager.GetString("ShortReport", resourceCulture);

        public static string SyncDateTime => ResourceManager.GetString("SyncDateTime", resourceCulture);

        public static string WpfCancelButton => ResourceManager.GetString("WpfCancelButton", resourceCulture);

        public static string WpfOperation => ResourceManager.GetString("WpfOperation", resourceCulture);
    }
}
