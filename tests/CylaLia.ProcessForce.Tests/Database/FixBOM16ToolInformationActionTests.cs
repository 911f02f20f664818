/*
 * Checks that the tool-fixing install action copies the machine line's data onto its tool line.
 * The test rebuilds the bill of materials tables and inserts one machine line and one tool line in
 * the same bill, revision, routing and operation. It then loads the action by name, runs it and
 * asserts success. Finally it compares the two lines through one concatenated string.
 */
using System;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The install action FixBOM16ToolInformation (run on every install), run as the setup framework
    /// runs it, on a database of its own with 001's bill of materials tables: a tool line whose times
    /// have drifted from its machine's takes the machine line's times, rates, cycles, resources and totals.
    /// </summary>
    public class FixBOM16ToolInformationActionTests
    {
        private const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_database_tools";

        private static string Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return Convert.ToString(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Thirteen columns joined with '/' so one scalar compares them all; U_QueueTotal and
        /// U_StockTotal are not included. In PostgreSQL a NULL in any column makes the whole string
        /// NULL, which Scalar turns into "".
        /// </summary>
        private const string Fields = @"""U_QueueRate"" || '/' || ""U_QueueTime"" || '/' || ""U_SetupRate"" || '/' || ""U_SetupTime"" || '/' || ""U_RunRate"" || '/' || ""U_RunTime"" || '/' ||
            ""U_StockRate"" || '/' || ""U_StockTime"" || '/' || ""U_HasCycles"" || '/' || ""U_CycleCap"" || '/' || ""U_NrOfResources"" || '/' || ""U_RunTotal"" || '/' || ""U_SetupTotal""";

        [Fact]
        public void ABrokenToolLineTakesItsMachinesInformation()
        {
            FreshDatabase.Make("sbo_test_database_tools", "BillOfMaterials");
            Scalar(@"INSERT INTO ""@DORBEFEN_BOM16"" (""Code"", ""LineId"", ""U_LineNum"", ""U_BomCode"", ""U_RevCode"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"",
                ""U_RscCode"", ""U_RscType"", ""U_MachineCode"", ""U_QueueRate"", ""U_QueueTime"", ""U_SetupRate"", ""U_SetupTime"", ""U_RunRate"", ""U_RunTime"",
                ""U_StockRate"", ""U_StockTime"", ""U_HasCycles"", ""U_CycleCap"", ""U_NrOfResources"", ""U_QueueTotal"", ""U_SetupTotal"", ""U_RunTotal"", ""U_StockTotal"") VALUES
                ('B1', 1, 1, 'B1', 'R1', 'RT1', 10, 'OP1', 'SAW', 'M', NULL, 'FM', 1, 'FH', 0.5, 'PPH', 30, 'FS', 2, 'Y', 4, 2, 60, 1800, 480, 2),
                ('B1', 2, 2, 'B1', 'R1', 'RT1', 10, 'OP1', 'BLADE', 'T', 'SAW', 'FS', 0, 'FS', 0, 'FS', 0, 'FS', 0, 'N', 1, 1, 0, 0, 0, 0)");

            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.FixBOM16ToolInformation", true);
            var action = (SetupCustomAction)Activator.CreateInstance(type, true);
            Assert.True(action.Run(null).Success);

            // Equal strings alone would also pass if both lines were NULL or unchanged in the same
            // way, which the next assertion excludes.
            Assert.Equal(Scalar(@"SELECT " + Fields + @" FROM ""@DORBEFEN_BOM16"" WHERE ""U_RscCode"" = 'SAW'"),
                Scalar(@"SELECT " + Fields + @" FROM ""@DORBEFEN_BOM16"" WHERE ""U_RscCode"" = 'BLADE'"));
            // "FM/1" is SAW's queue rate and time, so BLADE must now carry the machine's values
            // rather than its own FS/0.
            Assert.StartsWith("FM/1", Scalar(@"SELECT " + Fields + @" FROM ""@DORBEFEN_BOM16"" WHERE ""U_RscCode"" = 'BLADE'"));
        }
    }
}
