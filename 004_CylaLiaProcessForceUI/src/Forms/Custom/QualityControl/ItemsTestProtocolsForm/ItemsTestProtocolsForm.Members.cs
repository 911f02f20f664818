namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ItemsTestProtocolsForm
{
    public partial class ItemsTestProtocolsForm
    {
        // The test protocols grid's columns: the test protocol fields its query selects (the
        // columns' UIDs, as the caption map names them), in the order of that map.
        private const string ItemCode = "U_ItemCode";
        private const string RevisionCode = "U_RevCode";
        private const string ProtocolCode = "U_TestPrclCode";
        private const string ProtocolName = "U_TestPrclName";
        private const string QuantityFrom = "U_FrqInputQuantityFrom";
        private const string QuantityTo = "U_FrqInputQuantityTo";
        private const string Quantity = "U_FrqQuantity";
        private const string NumberOfSamples = "U_FrqNumberOfSamples";
        private const string AutoCreate = "U_FrqAutoCreate";
        private const string RefersTo = "U_FrqRefersTo";
        private const string OperatinCode = "U_TrsOprCode";
        private const string WarehouseCode = "U_WhsCode";
        private const string BinLocationCode = "U_BinCode";
        private const string AcceptanceNumber = "U_FrqAcceptanceNumber";
        private const string RejectionNumber = "U_FrqRejectionNumber";
        private const string ARObligatory = "U_FrqARObligatory";
        private const string CreatePool = "U_FrqCreatePool";

        // The transaction check boxes (and the user data sources of the same UIDs they are bound
        // to), as the transactions map pairs them with the protocol's transaction fields.
        private const string TrsPurGdsRcptPo = "trsGRPOChk";
        private const string TrsPurApInv = "trsApIChk";
        private const string TrsCpl = "trsCplChk";
        private const string TrsMnfPickRcpt = "trsPRcChk";
        private const string TrsMnfGdsRcpt = "trsMGRChk";
        private const string TrsMnfOrder = "trsMOrChk";
        private const string TrsInvBtchReTest = "trsBRTChk";
        private const string TrsInvSnReTest = "trsSRTChk";
        private const string TrsStockTrans = "stTranChk";
    }
}
