using System;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The upgrade action BatchInherienceUpdate2 (4.4413), run as the setup framework runs it, on a
    /// database of its own with 001's item details table and item group user fields: rows whose two
    /// inheritance flags are both empty get the defaults, rows already set keep their values.
    /// </summary>
    public class BatchInheritanceUpdateActionTests
    {
        private const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_global_batchinh";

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
        public void EmptyInheritanceFlagsTakeTheDefaultsAndSetOnesStay()
        {
            FreshDatabase.MakeWithUserFields("sbo_test_global_batchinh", new[] { "OITB" }, "ItemDetails");
            Scalar(@"INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_InheritStatus"", ""U_BatchQueue"") VALUES ('EMPTY', 'EMPTY', NULL, NULL), ('SET', 'SET', 'N', 'F');
                DELETE FROM ""OITB"";
                INSERT INTO ""OITB"" (""ItmsGrpCod"", ""ItmsGrpNam"", ""U_InheritStatus"", ""U_InheritQueue"") VALUES (1, 'Empty', NULL, NULL), (2, 'Set', 'N', 'N');");

            Type type = typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable).Assembly
                .GetType("CylaLia.ProcessForce.Database.Actions.BatchInherienceUpdate2", true);
            var action = (SetupCustomAction)Activator.CreateInstance(type, true);
            Assert.True(action.Run(null).Success);

            Assert.Equal("Y/N", Scalar(@"SELECT ""U_InheritStatus"" || '/' || ""U_BatchQueue"" FROM ""@DORBEFEN_OIDT"" WHERE ""Code"" = 'EMPTY'"));
            Assert.Equal("N/F", Scalar(@"SELECT ""U_InheritStatus"" || '/' || ""U_BatchQueue"" FROM ""@DORBEFEN_OIDT"" WHERE ""Code"" = 'SET'"));
            Assert.Equal("Y/Y", Scalar(@"SELECT ""U_InheritStatus"" || '/' || ""U_InheritQueue"" FROM ""OITB"" WHERE ""ItmsGrpCod"" = 1"));
            Assert.Equal("N/N", Scalar(@"SELECT ""U_InheritStatus"" || '/' || ""U_InheritQueue"" FROM ""OITB"" WHERE ""ItmsGrpCod"" = 2"));
        }
    }
}
