/*
 * Runs the document series synchronization restorer against a database prepared in the
 * constructor, then checks the settings and series it leaves. The constructor creates
 * sbo_test_tools if it is missing, connects a DI Company through SBO_DI_CONNECTION and registers
 * it with ConnectionHolder. It then brings the tables to one known state. The test connects the UI
 * client, calls the restorer's non-public static Restore by reflection and reads the outcome back
 * with a single SQL query.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Tools
{
    /// <summary>
    /// The document series synchronization restorer on a database of its own: when the MRP series of
    /// manufacturing orders and production orders in the general settings are not in step, it adds a
    /// series of the same range to both documents (above every number their series use, here a
    /// production order series up to 1000) and points the settings at them.
    /// </summary>
    public class DocumentSeriesSynchronizationTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_tools";
        readonly Company company;

        public DocumentSeriesSynchronizationTests()
        {
            // The variable is set before Company.Connect below, which is given no other connection
            // details.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // pg_database is checked first because CREATE DATABASE fails on an existing database.
            // The admin connection goes to postgres because sbo_test_tools may not exist yet to
            // connect to.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_tools'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_tools", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // A DI Connect returns 0 on success, so any other code fails the test before the setup
            // SQL runs.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The statements can be repeated, so every run starts alike. Tables and columns
                // are added only when missing, and one config row is inserted only when none
                // exists. Both series settings are reset to NULL. Series whose names start with
                // Sync are deleted. Series 9001 (InitialNum 1, NextNumber 50, LastNum 1000) is
                // added once.
                foreach (var sql in new[]
                {
                    @"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_CONFIG"" (""Code"" varchar(50) PRIMARY KEY)",
                    @"ALTER TABLE ""@DORBEFEN_CONFIG"" ADD COLUMN IF NOT EXISTS ""U_MrpMorSeries"" integer",
                    @"ALTER TABLE ""@DORBEFEN_CONFIG"" ADD COLUMN IF NOT EXISTS ""U_MrpPrOrdSeries"" integer",
                    @"INSERT INTO ""@DORBEFEN_CONFIG"" (""Code"") SELECT '1' WHERE NOT EXISTS (SELECT 1 FROM ""@DORBEFEN_CONFIG"")",
                    @"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_MrpMorSeries"" = NULL, ""U_MrpPrOrdSeries"" = NULL",
                    @"INSERT INTO ""OFPR"" (""AbsEntry"", ""Code"", ""Name"", ""F_RefDate"", ""T_RefDate"", ""Indicator"") SELECT 1, '2026', '2026', '2026-01-01', '2026-12-31', 'Default' WHERE NOT EXISTS (SELECT 1 FROM ""OFPR"")",
                    @"DELETE FROM ""NNM1"" WHERE ""ObjectCode"" IN ('202', 'DORBEFEN_ManufacOrd') AND ""SeriesName"" LIKE 'Sync%'",
                    @"INSERT INTO ""NNM1"" (""Series"", ""SeriesName"", ""ObjectCode"", ""InitialNum"", ""NextNumber"", ""LastNum"") SELECT 9001, 'PrdTst', '202', 1, 50, 1000 WHERE NOT EXISTS (SELECT 1 FROM ""NNM1"" WHERE ""Series"" = 9001)",
                })
                    using (var command = new NpgsqlCommand(sql, db))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test's own connection is closed here.
        /// </summary>
        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void SeriesOutOfStepGetANewSeriesOfTheSameRangeEach()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();

            Type restorer = Type.GetType("CylaLia.ProcessForce.Tools.Restoring.DocumentSeriesSynchronizationRestorer, CylaLia.ProcessForce.UI", true);
            // The null target fits a static method, and the single argument passed is an empty
            // string.
            restorer.GetMethod("Restore", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { string.Empty });

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // concat_ws joins four booleans, which PostgreSQL prints as t or f. The first
                // three compare InitialNum, LastNum and SeriesName of the two series the settings
                // point to. The fourth checks that the new series starts above the greatest
                // InitialNum, NextNumber or LastNum of every non-Sync series of either object
                // code; with 9001 present that maximum is at least 1000. If either setting fails
                // to join, no row returns and the scalar is null.
                const string sql = @"SELECT concat_ws(' ', m.""InitialNum"" = p.""InitialNum"", m.""LastNum"" = p.""LastNum"", m.""SeriesName"" = p.""SeriesName"",
                    m.""InitialNum"" > (SELECT COALESCE(MAX(GREATEST(""InitialNum"", ""NextNumber"", COALESCE(""LastNum"", 0))), 0) FROM ""NNM1"" WHERE ""ObjectCode"" IN ('202', 'DORBEFEN_ManufacOrd') AND ""SeriesName"" NOT LIKE 'Sync%'))
                    FROM ""@DORBEFEN_CONFIG"" c JOIN ""NNM1"" m ON m.""Series"" = c.""U_MrpMorSeries"" AND m.""ObjectCode"" = 'DORBEFEN_ManufacOrd'
                    JOIN ""NNM1"" p ON p.""Series"" = c.""U_MrpPrOrdSeries"" AND p.""ObjectCode"" = '202'";
                using (var read = new NpgsqlCommand(sql, db))
                    Assert.Equal("t t t t", read.ExecuteScalar());
            }
        }
    }
}
