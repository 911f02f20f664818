namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue
{
    partial class MORItemsRecordedValuesReport
    {
        /// <summary>The manufacturing order whose item's properties are reported; set before the form loads.</summary>
        internal static int DocEntry;

        /// <summary>
        /// The properties of the order's item (item details DORBEFEN_OIDT, properties
        /// DORBEFEN_IDT4: expression and range) with the values recorded for them on the order
        /// (item property check list DORBEFEN_OICH: checked, value, employee, word, remarks). The
        /// order is the first table, so an item without properties gives one row with no
        /// property code.
        /// </summary>
        private const string HANAQuery =
            "SELECT T0.\"U_ItemCode\", P.\"U_PrpCode\", P.\"U_Expression\", CAST(P.\"U_RangeValueFrom\" AS FLOAT) AS \"U_RangeValueFrom\", " +
            "CAST(P.\"U_RangeValueTo\" AS FLOAT) AS \"U_RangeValueTo\", C.\"U_Checked\", CAST(C.\"U_Value\" AS FLOAT) AS \"U_Value\", " +
            "C.\"U_EmplID\", E.\"firstName\" || ' ' || E.\"lastName\" AS \"Name\", C.\"U_WordCode\", C.\"U_Remarks\" " +
            "FROM \"@DORBEFEN_OMOR\" T0 " +
            "LEFT JOIN \"@DORBEFEN_OIDT\" D ON D.\"U_ItemCode\" = T0.\"U_ItemCode\" " +
            "LEFT JOIN \"@DORBEFEN_IDT4\" P ON P.\"Code\" = D.\"Code\" " +
            "LEFT JOIN \"@DORBEFEN_OICH\" C ON C.\"U_MorEntry\" = T0.\"DocEntry\" AND C.\"U_PrpCode\" = P.\"U_PrpCode\" " +
            "LEFT JOIN \"OHEM\" E ON E.\"empID\" = C.\"U_EmplID\" " +
            "WHERE T0.\"DocEntry\" = @DocEntry ORDER BY P.\"LineId\"";

        /// <summary>The same for SQL Server (the quoted names read the same there).</summary>
        private const string Query = HANAQuery;
    }
}
