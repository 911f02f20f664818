using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Database.Tables.ItemDetails;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// The item details table's update from 1.43 to 1.44, on a database of its own with 001's item
    /// details tables: each record is read and saved again.
    /// </summary>
    public class ItemDetailsTableUpdateTests
    {
        private const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_database_oidt";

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
        public void TheUpdateFrom143To144SavesEveryRecord()
        {
            var company = FreshDatabase.Make("sbo_test_database_oidt", "ItemDetails");
            Scalar(@"INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('I1', 'I1', 'I1')");

            new ItemDetailsTable(new UIDIConnection(null, company)).AfterUpdateTable(1.43, 1.44, null);

            Assert.NotEmpty(Scalar(@"SELECT ""UpdateDate"" FROM ""@DORBEFEN_OIDT"" WHERE ""Code"" = 'I1'"));
        }
    }
}
