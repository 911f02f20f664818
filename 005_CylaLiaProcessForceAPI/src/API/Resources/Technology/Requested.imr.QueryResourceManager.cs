namespace CylaLia.ProcessForce.API.Resources.Technology
{
    /// <summary>
    /// The item mass replace screen's technology queries, written from their one caller
    /// (004 <c>BillOfMaterialsMassUpdater</c>), which formats the values into the text ({0}, {1}).
    /// </summary>
    public static partial class QueryResourceManager
    {
        /// <summary>The default revision (U_Code) of the item {0}; no row when it has none.</summary>
        internal const string ItemMassReplaceDefaultRevision =
            "SELECT T1.\"U_Code\" FROM \"@DORBEFEN_OIDT\" T0 " +
            "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
            "WHERE T0.\"U_ItemCode\" = N'{0}' AND T1.\"U_Default\" = 'Y'";

        /// <summary>
        /// The bills of materials that use the item {0} in revision {1} on a line of @DORBEFEN_BOM1
        /// (the caller swaps in BOM3 for co-products, BOM4 for scraps): the bill's Code, item and
        /// revision, and the line's number, sequence, quantity, factor and result.
        /// </summary>
        internal const string ItemMassReplaceBomData =
            "SELECT T0.\"Code\", T0.\"U_ItemCode\", T0.\"U_Revision\", T1.\"U_LineNum\", T1.\"U_Sequence\", " +
            "T1.\"U_Quantity\", T1.\"U_Factor\", T1.\"U_Result\" " +
            "FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"@DORBEFEN_BOM1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
            "WHERE T1.\"U_ItemCode\" = N'{0}' AND T1.\"U_Revision\" = N'{1}' " +
            "ORDER BY T0.\"Code\", T1.\"U_LineNum\"";
    }
}
