/*
 * Checks the MRP co-product item health check against a PostgreSQL database set up just for this
 * class. The constructor makes sure the database exists, connects a DI Company and registers it
 * with ConnectionHolder. It then writes one config row with production order sync on and
 * co-product item COPROD, and stores COPROD as an inventory item. The single test runs the check
 * and expects it to fail with exactly one settings message.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.HealthCheck.Tests;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Tools
{
    /// <summary>
    /// The health check of the MRP co-product item (one of the checks the health check screen
    /// finds and runs) on a database of its own: with production order sync on, a co-product item
    /// that is an inventory item fails the check and says why.
    /// </summary>
    public class MORSyncHealthCheckTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_toolsgantt";
        readonly Company company;

        public MORSyncHealthCheckTests()
        {
            // Set before the Company is created and connected, so the connection made below
            // targets this class's own database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // CREATE DATABASE must be sent from another database (here the maintenance one), since
            // the target may not exist yet.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // PostgreSQL rejects CREATE DATABASE for an existing name, so the create only runs
                // when pg_database has no such row; this lets repeated runs reuse the database.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_toolsgantt'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_toolsgantt", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // Connect returns 0 on success, so any other code fails setup before seeding.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Each DELETE runs before its INSERT, so a rerun on the kept database never
                // collides with the primary key on Code and always starts from exactly these rows.
                foreach (var sql in new[]
                {
                    @"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_CONFIG"" (""Code"" varchar(50) PRIMARY KEY, ""U_ProdOrdSync"" varchar(1), ""U_MrpCoProdItemCode"" varchar(50))",
                    @"DELETE FROM ""@DORBEFEN_CONFIG""",
                    @"INSERT INTO ""@DORBEFEN_CONFIG"" VALUES ('1', 'Y', 'COPROD')",
                    @"DELETE FROM ""OITM"" WHERE ""ItemCode"" = 'COPROD'",
                    @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""InvntItem"", ""SellItem"", ""PrchseItem"", ""EvalSystem"") VALUES ('COPROD', 'Co-product', 'Y', 'N', 'N', 'S')"
                })
                    using (var command = new NpgsqlCommand(sql, db))
                        command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Only the connection is closed; the seeded rows stay and are wiped by the next setup.
            company.Disconnect();
        }

        [Fact]
        public void AnInventoryCoProductItemFailsWithTheSettingsMessage()
        {
            var result = new MORSyncDefaultComponentTest().Run();

            Assert.False(result.Passed);
            // The check must report exactly one line, the translated settings-failed message, and
            // nothing else.
            Assert.Equal(new[] { Translation.GetTranslatedMessage("DORBEFEN_MORSyncComponentSettingsFailed") }, result.AdditionalInformation);
        }
    }
}
