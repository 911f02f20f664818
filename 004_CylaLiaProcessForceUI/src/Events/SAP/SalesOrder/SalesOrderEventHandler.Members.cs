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

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler
    {
        // The choose-from-list of manufacturing orders on the sales order and the hidden button that
        // carries it (the context menu's "assign manufacturing order" clicks it).
        private const string MorChooseFromListUID = "morCfl1";
        private const string MorButtonUID = "morBtn1";

        // The names under which a sales order form keeps its lines' delivery dates and ship-to
        // addresses (FormDataHolder), taken when the header field gets the focus.
        private const string ListOfDeliveryDates = "ListOfDeliveryDates";
        private const string ListOfShippingAddresses = "ListOfShippingAddresses";

        // Set while the handler itself writes the delivery and receive dates and times, so their
        // validation does not compute them again; shared by every sales order form.
        private static bool _GuardDeliveryAndReceiveDateTime;

        // Whether a line's quantity is being changed, and that line (-1: none), for the
        // availability check when the form loses the focus.
        private bool _qtyChanging;
        private int _rowNumber;

        // Whether the form was in OK mode before its manufacturing order tab was pressed, so that
        // filling the tab's grid can put it back in OK mode.
        private bool _restoreOkMode;

    }
}
