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

        /// <summary>
        /// The grid's data table (OrdRecDT) as the transfer loads it: one column per grid column the
        /// rows' cells name (their types as the row recalculation reads them: quantities, prices,
        /// percents, rates, dates), then the user fields' columns ({0}), then the rows ({1}).
        /// </summary>
        public const string Header =
            "<DataTable Uid=\"OrdRecDT\"><Columns>" +
            "<Column Uid=\"0\" Type=\"2\"/><Column Uid=\"2\" Type=\"1\" MaxLength=\"1\"/><Column Uid=\"8\" Type=\"1\" MaxLength=\"1\"/><Column Uid=\"7\" Type=\"1\" MaxLength=\"50\"/>" +
            "<Column Uid=\"6\" Type=\"1\" MaxLength=\"200\"/><Column Uid=\"5\" Type=\"7\"/><Column Uid=\"BaseUomQty\" Type=\"7\"/><Column Uid=\"4\" Type=\"1\" MaxLength=\"100\"/>" +
            "<Column Uid=\"200000033\" Type=\"4\"/><Column Uid=\"3\" Type=\"4\"/><Column Uid=\"12\" Type=\"1\" MaxLength=\"15\"/><Column Uid=\"11\" Type=\"1\" MaxLength=\"100\"/>" +
            "<Column Uid=\"10000023\" Type=\"8\"/><Column Uid=\"10000025\" Type=\"12\"/><Column Uid=\"10\" Type=\"8\"/><Column Uid=\"9\" Type=\"1\" MaxLength=\"8\"/>" +
            "<Column Uid=\"14\" Type=\"1\" MaxLength=\"20\"/><Column Uid=\"13\" Type=\"1\" MaxLength=\"20\"/><Column Uid=\"15\" Type=\"1\" MaxLength=\"254\"/><Column Uid=\"16\" Type=\"1\" MaxLength=\"50\"/>" +
            "<Column Uid=\"1\" Type=\"1\" MaxLength=\"254\"/><Column Uid=\"19\" Type=\"7\"/><Column Uid=\"18\" Type=\"5\"/><Column Uid=\"20\" Type=\"1\" MaxLength=\"254\"/>" +
            "<Column Uid=\"21\" Type=\"2\"/><Column Uid=\"2000\" Type=\"1\" MaxLength=\"11\"/><Column Uid=\"BsPlcName\" Type=\"1\" MaxLength=\"100\"/><Column Uid=\"2030002004\" Type=\"8\"/>" +
            "<Column Uid=\"1250002006\" Type=\"7\"/><Column Uid=\"1250002008\" Type=\"7\"/><Column Uid=\"1250002010\" Type=\"5\"/><Column Uid=\"1250002012\" Type=\"1\" MaxLength=\"8\"/>" +
            "<Column Uid=\"1320002014\" Type=\"4\"/><Column Uid=\"1470002016\" Type=\"1\" MaxLength=\"20\"/><Column Uid=\"1470002018\" Type=\"2\"/><Column Uid=\"1320002016\" Type=\"2\"/>" +
            "<Column Uid=\"1320002018\" Type=\"2\"/><Column Uid=\"1320002020\" Type=\"1\" MaxLength=\"1\"/><Column Uid=\"1980002022\" Type=\"2\"/><Column Uid=\"234000038\" Type=\"1\" MaxLength=\"1\"/>" +
            "<Column Uid=\"234000039\" Type=\"5\"/><Column Uid=\"234000040\" Type=\"2\"/><Column Uid=\"234000041\" Type=\"1\" MaxLength=\"1\"/><Column Uid=\"234000043\" Type=\"1\" MaxLength=\"1\"/>" +
            "<Column Uid=\"234000044\" Type=\"5\"/><Column Uid=\"234000045\" Type=\"7\"/><Column Uid=\"234000046\" Type=\"7\"/><Column Uid=\"234000047\" Type=\"5\"/>" +
            "<Column Uid=\"234000048\" Type=\"2\"/><Column Uid=\"234000049\" Type=\"1\" MaxLength=\"1\"/><Column Uid=\"RevCodeCol\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"RevNameCol\" Type=\"1\" MaxLength=\"254\"/>" +
            "<Column Uid=\"DocNoCol\" Type=\"2\"/><Column Uid=\"CardCode\" Type=\"1\" MaxLength=\"15\"/><Column Uid=\"UnitPrice\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"AftDisCur\" Type=\"1\" MaxLength=\"50\"/>" +
            "<Column Uid=\"CurCode\" Type=\"1\" MaxLength=\"3\"/><Column Uid=\"DefUnitGrp\" Type=\"1\" MaxLength=\"11\"/><Column Uid=\"DefUnitCod\" Type=\"1\" MaxLength=\"20\"/><Column Uid=\"DueTime\" Type=\"1\" MaxLength=\"10\"/>" +
            "<Column Uid=\"InLeadTime\" Type=\"1\" MaxLength=\"20\"/><Column Uid=\"OrgDueDaT\" Type=\"4\"/><Column Uid=\"RecId\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"NewMrpQty\" Type=\"7\"/>" +
            "<Column Uid=\"ClassCol\" Type=\"1\" MaxLength=\"50\"/>" +
            "{0}</Columns><Rows>{1}</Rows></DataTable>";
    }
}
