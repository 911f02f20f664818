/*
 * Checks that the inventory transfer request handler, on form close, deletes only those drafts
 * that are transfer requests, marked from production and with DataSource O. The constructor
 * creates its own database when it is missing and adds the U_FromProduction field to the drafts
 * table if the column is absent. It then replaces drafts 901 to 904 with four rows, each later one
 * differing from 901 in exactly one of those three values. The test builds the handler by
 * reflection, calls OnFormCloseAfter with a fresh item event, and reads which of the four drafts
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// Closing an inventory transfer request screen (form type 1250000940) removes the temporary
    /// transfer request drafts that production made (U_FromProduction = Y, DataSource O), and no
    /// other draft; on a database of its own.
    /// </summary>
    public class StockTransferRequestDraftsTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pick_pick5drafts";
        readonly Company company;

        public StockTransferRequestDraftsTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // The database is made over the postgres maintenance database only when pg_database
            // lacks it; later runs reuse it.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pick_pick5drafts'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pick_pick5drafts", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            // The column is looked up in information_schema, and the field is added only when the
            // column is missing, so a rerun does not add it twice.
            if (Scalar("SELECT 1 FROM information_schema.columns WHERE table_name = 'ODRF' AND column_name = 'U_FromProduction'") == null)
            {
                var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                field.TableName = "ODRF";
                field.Name = "FromProduction";
                field.Description = "FromProduction";
                field.Type = BoFieldTypes.db_Alpha;
                field.EditSize = 1;
                Assert.Equal(0, field.Add());
            }
            // Only the four entries this test uses are cleared, so other drafts in the table are
            // kept.
            Sql("DELETE FROM \"ODRF\" WHERE \"DocEntry\" BETWEEN 901 AND 904");
            // 901: a request draft from production (to go); 902: a request draft of a user; 903: a
            // stock transfer draft from production; 904: a request draft from production not made
            // through the client's screens (DataSource I).
            Sql("INSERT INTO \"ODRF\" (\"DocEntry\", \"DocNum\", \"ObjType\", \"U_FromProduction\", \"DataSource\") VALUES " +
                "(901, 901, '1250000001', 'Y', 'O'), (902, 902, '1250000001', 'N', 'O'), (903, 903, '67', 'Y', 'O'), (904, 904, '1250000001', 'Y', 'I')");
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows. The
        /// constructor reads that null as a missing column.
        /// </summary>
        static object Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ClosingTheRequestScreenRemovesOnlyProductionsRequestDrafts()
        {
            Type handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.StockTransferRequestEventHandler");
            // CreateInstance with true also accepts a non-public parameterless constructor. The
            // handler is then used through its ApplicationItemEvent base.
            var handler = (ApplicationItemEvent)Activator.CreateInstance(handlerType, true);
            // The event wraps a new, empty ItemEvent under form uid F_REQ, the same uid passed to
            // the call below.
            var itemEvent = new PItemEvent("F_REQ", new SAPbouiCOM.ItemEvent());
            handler.OnFormCloseAfter("F_REQ", ref itemEvent);

            var left = new List<int>();
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand("SELECT \"DocEntry\" FROM \"ODRF\" WHERE \"DocEntry\" BETWEEN 901 AND 904 ORDER BY 1", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read()) left.Add(reader.GetInt32(0));
            }
            // Only 901 is gone. Each draft that stays differs from it in one value: FromProduction
            // for 902, object type for 903 and DataSource for 904.
            Assert.Equal(new[] { 902, 903, 904 }, left);
        }
    }
}
