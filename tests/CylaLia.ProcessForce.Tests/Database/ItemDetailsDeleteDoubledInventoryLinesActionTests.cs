using System;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The install action ItemDetailsDeleteDoubledInventoryLines, run as the setup framework runs it, on a
    /// database of its own with 001's item details tables: of an item's inventory lines with the same
    /// revision and warehouse only the first stays; a line without a revision is no double. The same
    /// for FixDuplicatedIDT13Entries, of lines alike in every field.
    /// </summary>
    public class ItemDetailsDeleteDoubledInventoryLinesActionTests
    {
        private const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_database_idt13";

        private static string Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return Convert.ToString(command.ExecuteScalar());
            }
        }

        [Fact]
        public void OnlyDoubledLinesAreDeletedAndALineWithoutRevisionStays()
        {
            FreshDatabase.Make("sbo_test_database_idt13", "ItemDetails");
            Scalar(@"INSERT INTO ""@DORBEFEN_IDT13"" (""Code"", ""LineId"", ""U_RevisionCode"", ""U_WhsCode"") VALUES
                ('I1', 1, 'R1', '01'), ('I1', 2, 'R1', '01'), ('I1', 3, NULL, '01')");

            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.ItemDetailsDeleteDoubledInventoryLines", true);
            var action = (SetupCustomAction)Activator.CreateInstance(type, true);
            Assert.True(action.Run(null).Success);

            Assert.Equal("1,3", Scalar(@"SELECT string_agg(""LineId""::text, ',' ORDER BY ""LineId"") FROM ""@DORBEFEN_IDT13"""));
        }

        [Fact]
        public void OfLinesAlikeInEveryFieldOneStays()
        {
            FreshDatabase.Make("sbo_test_database_idt13", "ItemDetails");
            Scalar(@"INSERT INTO ""@DORBEFEN_IDT13"" (""Code"", ""LineId"", ""U_ParentItemCode"", ""U_RevisionCode"", ""U_WhsCode"", ""U_LineNum"") VALUES
                ('I1', 1, 'I1', 'R1', '01', 1), ('I1', 2, 'I1', 'R1', '01', 1)");

            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.FixDuplicatedIDT13Entries", true);
            var action = (SetupCustomAction)Activator.CreateInstance(type, true);
            Assert.True(action.Run(null).Success);

            Assert.Equal("1", Scalar(@"SELECT COUNT(*) FROM ""@DORBEFEN_IDT13"""));
        }
    }
}
