namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue
{
    internal partial class MOROOperationBindingsRecordedValuesReport
    {
        /// <summary>The manufacturing order whose operation bindings are reported; set before the form loads.</summary>
        internal static int DocEntry;

        /// <summary>
        /// The properties of the order's operation inputs and outputs (DORBEFEN_MOR15, their item
        /// and direction from DORBEFEN_MOR14) with the values recorded for them (input/output check
        /// list DORBEFEN_OIOCH: checked, value, employee, word, remarks). The order is the first
        /// table, so an order without such properties gives one row with no property code.
        /// </summary>
        private const string HANAQuery =
            "SELECT P.\"U_RtgOprCode\", P.\"U_OprCode\", IO.\"U_ItemCode\", IO.\"U_Direction\", P.\"U_PrpCode\", P.\"U_PrpConType\", " +
            "CAST(P.\"U_PrpConValue\" AS FLOAT) AS \"U_PrpConValue\", CAST(P.\"U_PrpConValueTo\" AS FLOAT) AS \"U_PrpConValueTo\", " +
            "P.\"U_UnitOfMeasure\", C.\"U_Checked\", CAST(C.\"U_Value\" AS FLOAT) AS \"U_Value\", C.\"U_EmplID\", " +
            "E.\"firstName\" || ' ' || E.\"lastName\" AS \"Name\", C.\"U_WordCode\", C.\"U_Remarks\" " +
            "FROM \"@DORBEFEN_OMOR\" T0 " +
            "LEFT JOIN \"@DORBEFEN_MOR15\" P ON P.\"DocEntry\" = T0.\"DocEntry\" " +
            "LEFT JOIN \"@DORBEFEN_MOR14\" IO ON IO.\"DocEntry\" = P.\"DocEntry\" AND IO.\"U_RtgOprCode\" = P.\"U_RtgOprCode\" AND IO.\"U_IOOprCode\" = P.\"U_IOOprCode\" " +
            "LEFT JOIN \"@DORBEFEN_OIOCH\" C ON C.\"U_MorEntry\" = T0.\"DocEntry\" AND C.\"U_RtgOprCode\" = P.\"U_RtgOprCode\" " +
            "AND C.\"U_ItemCode\" = IO.\"U_ItemCode\" AND C.\"U_Direction\" = IO.\"U_Direction\" AND C.\"U_PrpCode\" = P.\"U_PrpCode\" " +
            "LEFT JOIN \"OHEM\" E ON E.\"empID\" = C.\"U_EmplID\" " +
            "WHERE T0.\"DocEntry\" = @DocEntry ORDER BY P.\"U_RtgOprCode\", P.\"LineId\"";

        /// <summary>The same for SQL Server (the quoted names read the same there).</summary>
        private const string Query = HANAQuery;
    }
}
