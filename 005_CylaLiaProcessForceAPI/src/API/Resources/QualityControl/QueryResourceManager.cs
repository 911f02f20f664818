using System;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Resources.QualityControl
{
    /// <summary>
    /// The quality control queries kept as named texts: GetResurce(name) gives the text of the member
    /// of that name (as the technology resources are read).
    /// </summary>
    public static partial class QueryResourceManager
    {
        public static string GetResurce(string name)
        {
            var field = typeof(QueryResourceManager).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
                throw new ArgumentException("No query named " + name, nameof(name));
            return (string)field.GetValue(null);
        }

        /// <summary>
        /// The QC test report's selector (its selection screen, DORBEFEN_QCTREP): fills a table
        /// (made anew each time, read back by name on another connection, so not a session's
        /// temporary one) with the QC tests (one row per batch of the test, the test alone when it has none)
        /// that pass the filters @par1..@par27 and returns the table's name (TableName), whose rows
        /// the results screen shows. Each filter left empty ('') is not applied: item code range
        /// (1, 2), warehouses (3), item properties (4) and test properties (5) the test has a line of,
        /// batch range (6, 7), created, started, on hold, waiting for NCMR, closed and pass/fail
        /// date ranges (8..19, yyyyMMdd), the batch's lot number (20, 21) and manufacturer's serial
        /// number (22, 23) ranges, a serial number of the test in the range (24, 25), statuses (26)
        /// and test statuses (27); lists come with their values joined by carriage returns.
        /// </summary>
        private static readonly string GetQCTReportSelector =
            "DROP TABLE IF EXISTS \"QCTRepSelector\";\n" +
            "CREATE TABLE \"QCTRepSelector\" AS\n" +
            "SELECT T0.\"DocNum\", T0.\"DocEntry\", T0.\"U_TestProtocolNo\", T0.\"U_ItemCode\", T0.\"U_RevCode\", T0.\"U_PrjCode\", T0.\"U_WhsCode\",\n" +
            "    T0.\"U_InsCode\", T0.\"U_Created\", T0.\"U_ItemName\", B.\"U_Batch\", T0.\"U_SampleSize\"\n" +
            "FROM \"@DORBEFEN_OQCT\" T0\n" +
            "LEFT JOIN \"@DORBEFEN_QCT2\" B ON B.\"DocEntry\" = T0.\"DocEntry\"\n" +
            "LEFT JOIN \"OBTN\" N ON N.\"ItemCode\" = T0.\"U_ItemCode\" AND N.\"DistNumber\" = B.\"U_Batch\"\n" +
            "WHERE 1 = 1\n" +
            "    AND (@par1 = '' OR T0.\"U_ItemCode\" >= @par1) AND (@par2 = '' OR T0.\"U_ItemCode\" <= @par2)\n" +
            "    AND (@par3 = '' OR LOCATE('\r' || @par3 || '\r', '\r' || T0.\"U_WhsCode\" || '\r') > 0)\n" +
            "    AND (@par4 = '' OR EXISTS (SELECT 1 FROM \"@DORBEFEN_QCT8\" P WHERE P.\"DocEntry\" = T0.\"DocEntry\" AND LOCATE('\r' || @par4 || '\r', '\r' || P.\"U_PrpCode\" || '\r') > 0))\n" +
            "    AND (@par5 = '' OR EXISTS (SELECT 1 FROM \"@DORBEFEN_QCT1\" P WHERE P.\"DocEntry\" = T0.\"DocEntry\" AND LOCATE('\r' || @par5 || '\r', '\r' || P.\"U_PrpCode\" || '\r') > 0))\n" +
            "    AND (@par6 = '' OR B.\"U_Batch\" >= @par6) AND (@par7 = '' OR B.\"U_Batch\" <= @par7)\n" +
            "    AND (@par8 = '' OR TO_VARCHAR(T0.\"U_Created\", 'YYYYMMDD') >= @par8) AND (@par9 = '' OR TO_VARCHAR(T0.\"U_Created\", 'YYYYMMDD') <= @par9)\n" +
            "    AND (@par10 = '' OR TO_VARCHAR(T0.\"U_Start\", 'YYYYMMDD') >= @par10) AND (@par11 = '' OR TO_VARCHAR(T0.\"U_Start\", 'YYYYMMDD') <= @par11)\n" +
            "    AND (@par12 = '' OR TO_VARCHAR(T0.\"U_OnHold\", 'YYYYMMDD') >= @par12) AND (@par13 = '' OR TO_VARCHAR(T0.\"U_OnHold\", 'YYYYMMDD') <= @par13)\n" +
            "    AND (@par14 = '' OR TO_VARCHAR(T0.\"U_WaitingNcmr\", 'YYYYMMDD') >= @par14) AND (@par15 = '' OR TO_VARCHAR(T0.\"U_WaitingNcmr\", 'YYYYMMDD') <= @par15)\n" +
            "    AND (@par16 = '' OR TO_VARCHAR(T0.\"U_Closed\", 'YYYYMMDD') >= @par16) AND (@par17 = '' OR TO_VARCHAR(T0.\"U_Closed\", 'YYYYMMDD') <= @par17)\n" +
            "    AND (@par18 = '' OR TO_VARCHAR(T0.\"U_PassFailDate\", 'YYYYMMDD') >= @par18) AND (@par19 = '' OR TO_VARCHAR(T0.\"U_PassFailDate\", 'YYYYMMDD') <= @par19)\n" +
            "    AND (@par20 = '' OR N.\"LotNumber\" >= @par20) AND (@par21 = '' OR N.\"LotNumber\" <= @par21)\n" +
            "    AND (@par22 = '' OR N.\"MnfSerial\" >= @par22) AND (@par23 = '' OR N.\"MnfSerial\" <= @par23)\n" +
            "    AND ((@par24 = '' AND @par25 = '') OR EXISTS (SELECT 1 FROM \"@DORBEFEN_QCT3\" S WHERE S.\"DocEntry\" = T0.\"DocEntry\"\n" +
            "        AND (@par24 = '' OR S.\"U_IntrSerial\" >= @par24) AND (@par25 = '' OR S.\"U_IntrSerial\" <= @par25)))\n" +
            "    AND (@par26 = '' OR LOCATE('\r' || @par26 || '\r', '\r' || T0.\"U_Status\" || '\r') > 0)\n" +
            "    AND (@par27 = '' OR LOCATE('\r' || @par27 || '\r', '\r' || T0.\"U_TestStatus\" || '\r') > 0);\n" +
            "SELECT 'QCTRepSelector' AS \"TableName\"\n";
    }
}
