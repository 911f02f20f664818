namespace CylaLia.ProcessForce.Tools.MRP.Forecast
{
    /// <summary>
    /// The forecast data manager's queries (its resource of SQL texts, which no file holds): the
    /// forecast's header (DORBEFEN_OMFC), its lines (DORBEFEN_MFC1: one per item, revision, branch,
    /// warehouse and date) and the forecast matrix's stored column layout (DORBEFEN_OCLC, by the
    /// form type). The forecast's Code is the parameter @Id.
    /// </summary>
    internal static class Queries
    {
        internal const string GetHeaderData =
            "SELECT T0.\"U_ForecastCode\" AS \"ForecastCode\", T0.\"U_ForecastName\" AS \"ForecastName\", " +
            "T0.\"U_StartDate\" AS \"StartDate\", T0.\"U_EndDate\" AS \"EndDate\", T0.\"U_View\" AS \"View\" " +
            "FROM \"@DORBEFEN_OMFC\" T0 WHERE T0.\"Code\" = @Id";

        internal const string GetRowData =
            "SELECT T0.\"U_ItemCode\" AS \"ItemCode\", MAX(T1.\"ItemName\") AS \"ItemName\", MAX(T1.\"ItmsGrpCod\") AS \"ItemGroup\", " +
            "T0.\"U_RevCode\" AS \"RevisionCode\", MAX(T3.\"U_Description\") AS \"RevisionName\", T0.\"U_BranchCode\" AS \"BranchCode\", " +
            "T0.\"U_WhsCode\" AS \"WarehouseCode\", MAX(T1.\"SalesUnit\") AS \"SalesUoM\" " +
            "FROM \"@DORBEFEN_MFC1\" T0 LEFT JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" " +
            "LEFT JOIN \"@DORBEFEN_OIDT\" T2 ON T2.\"U_ItemCode\" = T0.\"U_ItemCode\" " +
            "LEFT JOIN \"@DORBEFEN_IDT1\" T3 ON T3.\"Code\" = T2.\"Code\" AND T3.\"U_Code\" = T0.\"U_RevCode\" " +
            "WHERE T0.\"Code\" = @Id " +
            "GROUP BY T0.\"U_ItemCode\", T0.\"U_RevCode\", T0.\"U_BranchCode\", T0.\"U_WhsCode\" " +
            "ORDER BY MIN(T0.\"LineId\")";

        internal const string GetRowQuantityData =
            "SELECT T0.\"U_ItemCode\" AS \"ItemCode\", T0.\"U_RevCode\" AS \"RevisionCode\", T0.\"U_BranchCode\" AS \"BranchCode\", " +
            "T0.\"U_WhsCode\" AS \"WarehouseCode\", T0.\"U_Date\" AS \"Date\", T0.\"U_Quantity\" AS \"Quantity\" " +
            "FROM \"@DORBEFEN_MFC1\" T0 WHERE T0.\"Code\" = @Id ORDER BY T0.\"LineId\"";

        internal const string GetColumnSettings =
            "SELECT T0.\"U_ColumnId\" AS \"ColumnId\", T0.\"U_IsColumnVisible\" AS \"Visible\" " +
            "FROM \"@DORBEFEN_OCLC\" T0 WHERE T0.\"U_ParentId\" = 'DORBEFEN_Forecast'";
    }
}
