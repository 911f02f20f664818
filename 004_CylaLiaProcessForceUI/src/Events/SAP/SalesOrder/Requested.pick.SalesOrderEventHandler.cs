namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler
    {
        // The sales order's form type (its EnableEvent), also for the static checks.
        internal new const string FormType = "139";

        /// <summary>The header values a new sales order line takes, and that line.</summary>
        internal partial class NewLineAddedHelpingParameters
        {
            public SAPbouiCOM.Matrix salesOrderMatrix;
            public string receiveDateValue;
            public string receiveTimeValue;
            public string deliveryTimeValue;
            public string shipToAddressValue;
            public string customerCodeValue;
            public int row;
        }
    }
}
