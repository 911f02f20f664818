namespace CylaLia.ProcessForce.API.Resources.ItemDetails
{
    public static partial class QueryResourceManager
    {
        /// <summary>
        /// An item's revisions (item details lines @DORBEFEN_IDT1 of the item's @DORBEFEN_OIDT) for the
        /// data selector of the item ingredient data's revision list: code and description, the item
        /// code as the parameter @ItemCode.
        /// </summary>
        private static readonly string GetItemRevisions =
            "SELECT T0.\"U_Code\", T0.\"U_Description\" FROM \"@DORBEFEN_IDT1\" T0 INNER JOIN \"@DORBEFEN_OIDT\" T1 ON T0.\"Code\" = T1.\"Code\" " +
            "WHERE T1.\"U_ItemCode\" = @ItemCode";
    }
}
