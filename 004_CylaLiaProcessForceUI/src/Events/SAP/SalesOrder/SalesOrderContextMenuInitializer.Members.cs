namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    // What the initializer names and no file of the class declares: the items matrix of the sales
    // order (38, as the other sales documents' initializers name it), the menu entries the menu
    // handler answers (asgnMorC1, morCrtDoc, morCrtId; the relation map's as the purchase order's
    // initializer names it) and the clicked row, which the menu handler reads by the class.
    partial class SalesOrderContextMenuInitializer
    {
        private const string ItemsMatrixUID = "38";

        internal const string AssignToManufacturingOrderMenuUid = "asgnMorC1";

        internal const string CreateManufacturingOrderForDocument = "morCrtDoc";

        internal const string CreateManufacturingOrderMenuUniqueId = "morCrtId";

        internal const string ShowMRPRelationMap = "shwMRLM";

        internal static int RowNo;
    }
}
