using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The resources of a bill of materials' routing operation (DORBEFEN_BOM16) of the given
            /// resource type, with their times and rates (numbers as the DI gives them, double): Code (the bill's), U_LineNum, U_RscCode,
            /// U_RscType, U_HasCycles, U_CycleCap, U_NrOfResources, the four rates and times, and
            /// AltTOOL, the tool line of the same operation that names the resource as its machine.
            /// </summary>
            public static CTRecordset GetAlternativeResourcesGant(string token, string bomCode, string revCode, int rtgOprCode, string rtgCode, string oprCode, string rscType)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"Code\", T0.\"U_LineNum\", T0.\"U_RscCode\", T0.\"U_RscType\", T0.\"U_HasCycles\", CAST(T0.\"U_CycleCap\" AS FLOAT) AS \"U_CycleCap\", T0.\"U_NrOfResources\", " +
                    "T0.\"U_QueueRate\", T0.\"U_SetupRate\", T0.\"U_RunRate\", T0.\"U_StockRate\", CAST(T0.\"U_QueueTime\" AS FLOAT) AS \"U_QueueTime\", CAST(T0.\"U_SetupTime\" AS FLOAT) AS \"U_SetupTime\", CAST(T0.\"U_RunTime\" AS FLOAT) AS \"U_RunTime\", CAST(T0.\"U_StockTime\" AS FLOAT) AS \"U_StockTime\", " +
                    "(SELECT MAX(T1.\"U_RscCode\") FROM \"@DORBEFEN_BOM16\" T1 WHERE T1.\"U_BomCode\" = T0.\"U_BomCode\" AND T1.\"U_RevCode\" = T0.\"U_RevCode\" " +
                    "AND T1.\"U_RtgCode\" = T0.\"U_RtgCode\" AND T1.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" AND T1.\"U_RscType\" = 'T' AND T1.\"U_MachineCode\" = T0.\"U_RscCode\") AS \"AltTOOL\" " +
                    "FROM \"@DORBEFEN_BOM16\" T0 WHERE T0.\"U_BomCode\" = @p0 AND T0.\"U_RevCode\" = @p1 AND T0.\"U_RtgOprCode\" = @p2 " +
                    "AND T0.\"U_RtgCode\" = @p3 AND T0.\"U_OprCode\" = @p4 AND T0.\"U_RscType\" = @p5 ORDER BY T0.\"U_LineNum\"",
                    bomCode, revCode, rtgOprCode, rtgCode, oprCode, rscType);
                return rs;
            }

            /// <summary>
            /// The resources of an operation (DORBEFEN_OPR2) with their times and rates: U_RscCode,
            /// U_RscType, U_HasCycles, U_CycleCap, the four rates and times.
            /// </summary>
            public static CTRecordset GetAlternativeResourcesFromOperationsGant(string token, string oprCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_RscCode\", T0.\"U_RscType\", T0.\"U_HasCycles\", CAST(T0.\"U_CycleCap\" AS FLOAT) AS \"U_CycleCap\", T0.\"U_QueueRate\", T0.\"U_SetupRate\", T0.\"U_RunRate\", " +
                    "T0.\"U_StockRate\", CAST(T0.\"U_QueueTime\" AS FLOAT) AS \"U_QueueTime\", CAST(T0.\"U_SetupTime\" AS FLOAT) AS \"U_SetupTime\", CAST(T0.\"U_RunTime\" AS FLOAT) AS \"U_RunTime\", CAST(T0.\"U_StockTime\" AS FLOAT) AS \"U_StockTime\" " +
                    "FROM \"@DORBEFEN_OPR2\" T0 WHERE T0.\"U_OprCode\" = @p0 ORDER BY T0.\"U_LineNum\"",
                    oprCode);
                return rs;
            }
        }
    }
}
