namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue
{
    public partial class MORResourceRecordedValueReport
    {
        /// <summary>The manufacturing order whose resource is reported; set before the form loads.</summary>
        internal static int DocEntry;

        /// <summary>The order's routing operation (U_RtgOprCode) of the resource.</summary>
        internal static int RtgOprCode;

        /// <summary>The routing operation's resource line (U_RtOpRscCode) whose properties are reported.</summary>
        internal static int RtgOprRsc;

        /// <summary>
        /// The resource's properties on the order (DORBEFEN_MOR17) with the values recorded for
        /// them (resource check list DORBEFEN_ORCH: checked, value, employee, word, remarks). The
        /// order is the first table, so an order without such properties gives one row with no
        /// property code.
        /// </summary>
        private const string HANAQuery =
            "SELECT P.\"U_PrpCode\", P.\"U_PrpConType\", CAST(P.\"U_PrpConValue\" AS FLOAT) AS \"U_PrpConValue\", " +
            "CAST(P.\"U_PrpConValueTo\" AS FLOAT) AS \"U_PrpConValueTo\", P.\"U_UnitOfMeasure\", C.\"U_Checked\", " +
            "CAST(C.\"U_Value\" AS FLOAT) AS \"U_Value\", C.\"U_EmplID\", E.\"firstName\" || ' ' || E.\"lastName\" AS \"Name\", " +
            "C.\"U_WordCode\", C.\"U_Remarks\" " +
            "FROM \"@DORBEFEN_OMOR\" T0 " +
            "LEFT JOIN \"@DORBEFEN_MOR17\" P ON P.\"DocEntry\" = T0.\"DocEntry\" AND P.\"U_RtgOprCode\" = @RtgOprCode AND P.\"U_RtOpRscCode\" = @RtgOprRsc " +
            "LEFT JOIN \"@DORBEFEN_ORCH\" C ON C.\"U_MorEntry\" = T0.\"DocEntry\" AND C.\"U_RtgOprCode\" = P.\"U_RtgOprCode\" " +
            "AND C.\"U_RtopRscCode\" = P.\"U_RtOpRscCode\" AND C.\"U_PrpCode\" = P.\"U_PrpCode\" " +
            "LEFT JOIN \"OHEM\" E ON E.\"empID\" = C.\"U_EmplID\" " +
            "WHERE T0.\"DocEntry\" = @DocEntry ORDER BY P.\"LineId\"";

        /// <summary>The same for SQL Server (the quoted names read the same there).</summary>
        private const string Query = HANAQuery;
    }
}
