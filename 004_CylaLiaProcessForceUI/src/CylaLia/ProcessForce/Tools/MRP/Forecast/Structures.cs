namespace CylaLia.ProcessForce.Tools.MRP.Forecast
{
    /// <summary>
    /// The forecast data manager's XML shapes (its resource of structures, which no file holds):
    /// the "Rows" data table of the forecast screen in the client's data table XML (the line
    /// columns, then one quantity column "DyyyyMMdd" per period; rows of cells with ColumnUid and
    /// Value, as the manager writes and reads them) and the batch action that gives the screen's
    /// matrix "RowsMtx" its columns bound to that table (item group, sales unit and branch shown
    /// as the stored column layout says: 1 shown, 0 hidden).
    /// </summary>
    internal static class Structures
    {
        /// <summary>{0}: the period columns (DataTableColumn), {1}: the rows.</summary>
        internal const string DataTable =
            "<DataTable Uid=\"Rows\"><Columns>" +
            "<Column Uid=\"RowNo\" Type=\"2\" MaxLength=\"0\"/>" +
            "<Column Uid=\"ItemCode\" Type=\"1\" MaxLength=\"50\"/>" +
            "<Column Uid=\"ItemName\" Type=\"1\" MaxLength=\"200\"/>" +
            "<Column Uid=\"ItemGroup\" Type=\"1\" MaxLength=\"20\"/>" +
            "<Column Uid=\"RevCode\" Type=\"1\" MaxLength=\"50\"/>" +
            "<Column Uid=\"RevName\" Type=\"1\" MaxLength=\"254\"/>" +
            "<Column Uid=\"BranchCode\" Type=\"1\" MaxLength=\"20\"/>" +
            "<Column Uid=\"WhsCode\" Type=\"1\" MaxLength=\"8\"/>" +
            "<Column Uid=\"SalesUoM\" Type=\"1\" MaxLength=\"100\"/>" +
            "{0}</Columns><Rows>{1}</Rows></DataTable>";

        /// <summary>{0}: the period's date as yyyyMMdd.</summary>
        internal const string DataTableColumn = "<Column Uid=\"D{0}\" Type=\"7\" MaxLength=\"0\"/>";

        /// <summary>{0}: the column, {1}: the value.</summary>
        internal const string DataTableCell = "<Cell><ColumnUid>{0}</ColumnUid><Value>{1}</Value></Cell>";

        /// <summary>{0}: the form's UID, {1}: the period columns (MatrixColumn), {2} {3} {4}: item group, sales unit and branch shown.</summary>
        internal const string Matrix =
            "<Application><forms><action type=\"update\"><form uid=\"{0}\"><items><action type=\"update\">" +
            "<item uid=\"RowsMtx\"><specific><columns><action type=\"add\">" +
            "<column uid=\"RowNo\" type=\"16\" title=\"#\" editable=\"0\" visible=\"1\" width=\"20\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"RowNo\"/></column>" +
            "<column uid=\"ItemCode\" type=\"16\" title=\"Item\" editable=\"1\" visible=\"1\" width=\"80\" ChooseFromListUID=\"CFL_Items\" ChooseFromListAlias=\"ItemCode\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"ItemCode\"/></column>" +
            "<column uid=\"ItemName\" type=\"16\" title=\"Description\" editable=\"0\" visible=\"1\" width=\"120\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"ItemName\"/></column>" +
            "<column uid=\"ItemGroup\" type=\"16\" title=\"Item Group\" editable=\"0\" visible=\"{2}\" width=\"60\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"ItemGroup\"/></column>" +
            "<column uid=\"RevCode\" type=\"116\" title=\"Revision\" editable=\"1\" visible=\"1\" width=\"60\" ChooseFromListUID=\"CFL_Revisions\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"RevCode\"/></column>" +
            "<column uid=\"RevName\" type=\"16\" title=\"Revision Description\" editable=\"0\" visible=\"1\" width=\"100\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"RevName\"/></column>" +
            "<column uid=\"BranchCode\" type=\"116\" title=\"Branch\" editable=\"1\" visible=\"{4}\" width=\"60\" ChooseFromListUID=\"CFL_Branches\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"BranchCode\"/></column>" +
            "<column uid=\"WhsCode\" type=\"16\" title=\"Warehouse\" editable=\"1\" visible=\"1\" width=\"60\" ChooseFromListUID=\"CFL_Warehouses\" ChooseFromListAlias=\"WhsCode\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"WhsCode\"/></column>" +
            "<column uid=\"SalesUoM\" type=\"16\" title=\"Sales UoM\" editable=\"0\" visible=\"{3}\" width=\"60\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"SalesUoM\"/></column>" +
            "{1}</action></columns></specific></item></action></items></form></action></forms></Application>";

        /// <summary>{0}: the column's UID (DyyyyMMdd, its data table column), {1}: its title.</summary>
        internal const string MatrixColumn =
            "<column uid=\"{0}\" type=\"16\" title=\"{1}\" editable=\"1\" visible=\"1\" width=\"60\"><databind databound=\"1\" DataTable=\"Rows\" alias=\"{0}\"/></column>";
    }
}
