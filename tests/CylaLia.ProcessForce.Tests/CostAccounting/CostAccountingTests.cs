/*
 * Checks the cost accounting posting of a goods issue against a PostgreSQL database that the tests
 * create when it is missing and refill before each test. The constructor connects the DI company,
 * hands it to ConnectionHolder, then seeds one source journal entry (transaction 1, type 60,
 * created by 7) and the distribution rules of the configured dimension. Each test runs
 * CA.CostAccounting and reads back the journal entries it added besides transaction 1, using plain
 * Npgsql connections. Sql runs statements that return nothing, Rows returns every row as an array
 * of values, and Lines formats one entry's lines through Rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using CA = CylaLia.ProcessForce.CostAccounting;

namespace CylaLia.ProcessForce.Tests.CostAccounting
{
    /// <summary>
    /// Cost accounting of a goods issue (object type 60) whose journal entry has a line with a
    /// distribution rule of the cost accounting dimension, on a database of its own.
    /// </summary>
    [Collection("DI company")]
    public class CostAccountingTests : IDisposable
    {
        /// <summary>
        /// Every helper opens its own connection with this string. The database is kept between
        /// runs, so the seed empties its tables before inserting.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_ca";
        readonly Company company;

        public CostAccountingTests()
        {
            // This is set before Connect, so the DI company made next is given this test's own
            // database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // This connects to the postgres maintenance database, because PostgreSQL cannot
            // connect to a database that does not exist yet.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // CREATE DATABASE has no IF NOT EXISTS in PostgreSQL, so the catalog is checked
                // first. ExecuteScalar gives null when no row matches.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_ca'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_ca", admin))
                            create.ExecuteNonQuery();
            }

            company = new Company();
            // Connect returns 0 on success, and any other code fails the test before seeding.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            // What the database install leaves (the user fields of journal entries, cost centres and
            // the configuration), then the goods issue 7's journal entry 1: 250 of expense on 5000 by
            // rule CA1 (P1 60 %, P2 40 %) against stock 1400, and rules CA2 (P2 100 %), BAD (90 %).
            Sql(@"ALTER TABLE ""OJDT"" ADD COLUMN IF NOT EXISTS ""U_TransType"" varchar(20);
                ALTER TABLE ""OJDT"" ADD COLUMN IF NOT EXISTS ""U_BaseRef"" integer;
                ALTER TABLE ""OJDT"" ADD COLUMN IF NOT EXISTS ""U_BaseJERef"" varchar(11);
                ALTER TABLE ""OJDT"" ADD COLUMN IF NOT EXISTS ""U_IsCA"" varchar(1) DEFAULT 'N';
                ALTER TABLE ""JDT1"" ADD COLUMN IF NOT EXISTS ""U_LineNumRef"" integer;
                ALTER TABLE ""OPRC"" ADD COLUMN IF NOT EXISTS ""U_CT_Acct5"" varchar(15);
                ALTER TABLE ""OPRC"" ADD COLUMN IF NOT EXISTS ""U_CT_ContrAcct"" varchar(15);
                CREATE TABLE IF NOT EXISTS ""@DORBEFEN_CONFIG"" (""Code"" varchar(50) PRIMARY KEY, ""Name"" varchar(100));
                ALTER TABLE ""@DORBEFEN_CONFIG"" ADD COLUMN IF NOT EXISTS ""U_CADimId"" integer;
                DELETE FROM ""@DORBEFEN_CONFIG""; DELETE FROM ""JDT1""; DELETE FROM ""OJDT"";
                DELETE FROM ""OCR1""; DELETE FROM ""OOCR""; DELETE FROM ""OPRC""; DELETE FROM ""OACT"";
                INSERT INTO ""OACT"" (""AcctCode"") VALUES ('5000'), ('1400'), ('5100'), ('5200'), ('4900');
                INSERT INTO ""@DORBEFEN_CONFIG"" (""Code"", ""Name"", ""U_CADimId"") VALUES ('1', '1', 1);
                INSERT INTO ""OPRC"" (""PrcCode"", ""U_CT_Acct5"", ""U_CT_ContrAcct"") VALUES ('P1', '5100', '4900'), ('P2', '5200', '4900');
                INSERT INTO ""OOCR"" (""OcrCode"", ""OcrTotal"") VALUES ('CA1', 100), ('CA2', 100), ('BAD', 100);
                INSERT INTO ""OCR1"" (""OcrCode"", ""PrcCode"", ""PrcAmount"") VALUES
                    ('CA1', 'P1', 60), ('CA1', 'P2', 40), ('CA2', 'P2', 100), ('BAD', 'P1', 90);
                INSERT INTO ""OJDT"" (""TransId"", ""TransType"", ""CreatedBy"", ""RefDate"", ""U_IsCA"") VALUES (1, '60', 7, '2026-03-31', 'N');
                INSERT INTO ""JDT1"" (""TransId"", ""Line_ID"", ""Account"", ""Debit"", ""Credit"", ""ProfitCode"") VALUES
                    (1, 0, '5000', 250, 0, 'CA1'), (1, 1, '1400', 0, 250, '');");
        }

        /// <summary>
        /// This only disconnects. The database and its rows stay for the next test, whose
        /// constructor reseeds them.
        /// </summary>
        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void GoodsIssueIsSplitOntoTheCentresAccountsAndLinkedToItsSource()
        {
            bool inPF = false;
            // The values 7 and "60" match the seeded entry's CreatedBy and TransType. The result
            // is read from the database, not from the object.
            new CA.CostAccounting(string.Empty, 7, "60", ref inPF);

            Assert.True(inPF);
            // Any entry other than the seeded transaction 1 is the posted one. Single fails if
            // none, or more than one, was added.
            var header = Rows(@"SELECT ""TransId"", concat_ws(' ', ""U_TransType"", ""U_BaseRef"", ""U_BaseJERef"", ""U_IsCA"", ""RefDate""::date) FROM ""OJDT"" WHERE ""TransId"" <> 1").Single();
            // The fields are source type 60, base reference 7, base entry 1, the Y mark and the
            // source's posting date, joined with spaces.
            Assert.Equal("60 7 1 Y 2026-03-31", header[1]);
            Assert.Equal(new[] { "4900 0.00 250.00 0", "5100 150.00 0.00 0", "5200 100.00 0.00 0" }, Lines(header[0]));
        }

        [Fact]
        public void ChangedRuleMovesTheLineFromTheOldCentresToTheNew()
        {
            bool usingDP = false;
            new CA.CostAccounting(string.Empty, 7, "60", ref usingDP);
            // This moves the source line to CA2 (P2 100 %) after the first posting, as an edit of
            // the rule would.
            Sql(@"UPDATE ""JDT1"" SET ""ProfitCode"" = 'CA2' WHERE ""TransId"" = 1 AND ""Line_ID"" = 0");

            new CA.CostAccounting(string.Empty, 1, new Dictionary<int, string> { { 0, "CA1" }, { 1, "" } }, ref usingDP);

            // The correction is the newest entry, so the row with the highest TransId is taken.
            var header = Rows(@"SELECT ""TransId"" FROM ""OJDT"" WHERE ""TransId"" <> 1 ORDER BY ""TransId""").Last();
            // The expected entry holds one net amount per account. P1 loses its 150. P2 had 100
            // and now has all 250, so it gains 150. The contra account's 250 out and 250 back
            // cancel, so it gets no line.
            Assert.Equal(new[] { "5100 0.00 150.00 0", "5200 150.00 0.00 0" }, Lines(header[0]));
        }

        [Fact]
        public void RuleWhoseCentresDoNotAddUpTo100PercentPostsNothing()
        {
            Sql(@"UPDATE ""JDT1"" SET ""ProfitCode"" = 'BAD' WHERE ""TransId"" = 1 AND ""Line_ID"" = 0");
            bool inPF = false;

            Assert.Throws<CA.CostAccountingException>(() => new CA.CostAccounting(string.Empty, 7, "60", ref inPF));
            // No partial entry is left behind when the rule is refused.
            Assert.Empty(Rows(@"SELECT ""TransId"" FROM ""OJDT"" WHERE ""TransId"" <> 1"));
        }

        string[] Lines(object transId)
        {
            // This builds one string per line: account, debit and credit rounded to two places,
            // then the source line number. concat_ws skips a null, so a line without a reference
            // has three fields.
            return Rows(@"SELECT concat_ws(' ', ""Account"", round(""Debit""::numeric, 2), round(""Credit""::numeric, 2), ""U_LineNumRef"")
                FROM ""JDT1"" WHERE ""TransId"" = @p0 ORDER BY ""Account""", transId).Select(r => (string)r[0]).ToArray();
        }

        /// <summary>
        /// A fresh connection is opened per call. One command may hold several statements separated
        /// by semicolons, as the seed does.
        /// </summary>
        static void Sql(string sql)
        {
            using (var c = new NpgsqlConnection(Connection))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                    cmd.ExecuteNonQuery();
            }
        }

        static List<object[]> Rows(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var c = new NpgsqlConnection(Connection))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                {
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.AddWithValue("p" + i, values[i]);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            var row = new object[r.FieldCount];
                            // GetValues fills the array in column order, one object per column.
                            r.GetValues(row);
                            rows.Add(row);
                        }
                }
            }
            return rows;
        }
    }
}
