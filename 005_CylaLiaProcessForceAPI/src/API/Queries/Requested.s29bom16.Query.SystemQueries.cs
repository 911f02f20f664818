using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// Brings the bills' tool lines (@DORBEFEN_BOM16, U_RscType T) in step with the machine they name
            /// (U_MachineCode): the machine line of the same bill and routing operation (U_RscType M) gives its
            /// queue, setup, run and stock times and rates, cycles, cycle capacity and number of resources, as
            /// the bill of materials screen copies them when the machine is picked, and its four totals, as
            /// RestoreBom16TotalTimes takes them. A tool line whose machine is not on its operation stays as it is.
            /// </summary>
            public static void FixBOM16Tools(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("UPDATE T0 SET " +
                        "\"U_QueueTime\" = M.\"U_QueueTime\", \"U_QueueRate\" = M.\"U_QueueRate\", \"U_SetupTime\" = M.\"U_SetupTime\", \"U_SetupRate\" = M.\"U_SetupRate\", " +
                        "\"U_RunTime\" = M.\"U_RunTime\", \"U_RunRate\" = M.\"U_RunRate\", \"U_StockTime\" = M.\"U_StockTime\", \"U_StockRate\" = M.\"U_StockRate\", " +
                        "\"U_HasCycles\" = M.\"U_HasCycles\", \"U_CycleCap\" = M.\"U_CycleCap\", \"U_NrOfResources\" = M.\"U_NrOfResources\", " +
                        "\"U_QueueTotal\" = M.\"U_QueueTotal\", \"U_SetupTotal\" = M.\"U_SetupTotal\", \"U_RunTotal\" = M.\"U_RunTotal\", \"U_StockTotal\" = M.\"U_StockTotal\" " +
                        "FROM \"@DORBEFEN_BOM16\" T0 INNER JOIN \"@DORBEFEN_BOM16\" M ON M.\"Code\" = T0.\"Code\" AND M.\"U_RtgCode\" = T0.\"U_RtgCode\" " +
                        "AND M.\"U_OprCode\" = T0.\"U_OprCode\" AND M.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" AND M.\"U_RscCode\" = T0.\"U_MachineCode\" " +
                        "WHERE T0.\"U_RscType\" = @p0 AND M.\"U_RscType\" = @p1",
                        "T", "M");
                }
            }
        }
    }
}
