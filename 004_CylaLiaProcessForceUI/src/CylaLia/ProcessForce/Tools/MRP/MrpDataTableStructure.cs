namespace CylaLia.ProcessForce.Tools.MRP
{
    /// <summary>
    /// Parts of the client's data table XML (DataTable/Rows/Row/Cells/Cell with ColumnUid and Value)
    /// that the order recommendation grid is written in and read back from.
    /// </summary>
    internal static class MrpDataTableStructure
    {
        /// <summary>One cell: {0} the column's UID, {1} its value.</summary>
        public const string Cell = "<Cell><ColumnUid>{0}</ColumnUid><Value>{1}</Value></Cell>";
    }
}
