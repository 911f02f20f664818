// 001's user fields for the company's own tables: the client's order recommendation fields (ORCM)
// are copied to the add-on's table of recommendations (@DORBEFEN_ORCM) only while it lacks them.
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Database.Tools;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Database
{
    /// <summary>
    /// Builds the company database from nothing, so what GetUDFs reports depends only on the table
    /// and fields this test adds.
    /// </summary>
    public class RecommendationFieldCopyTests
    {
        /// <summary>
        /// Connection string without a database; each use appends a Database= part, postgres to
        /// drop and create, the test's own database for the company.
        /// </summary>
        private const string Server = "Host=127.0.0.1;Username=postgres";
        // Of its own per test run: other checkouts run the same test on the same server.
        private static readonly string DatabaseName = "sbo_test_orcm_" + System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// Adds an alphanumeric user field of size 10, named and described by name, to table
        /// through the DI metadata object; any result of Add other than 0 fails the test with the
        /// company's last error text.
        /// </summary>
        private static void AddField(Company company, string table, string name)
        {
            dynamic md = company.GetBusinessObject(BoObjectTypes.oUserFields);
            md.TableName = table;
            md.Name = name;
            md.Description = name;
            md.Type = BoFieldTypes.db_Alpha;
            md.EditSize = 10;
            Assert.True(md.Add() == 0, company.GetLastErrorDescription());
        }

        [Fact]
        public void TheClientsFieldIsCopiedUntilTheAddOnsTableHasIt()
        {
            // Connects to the postgres database, because PostgreSQL can't drop the database a
            // session is connected to.
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                // WITH (FORCE) ends sessions still open on a database left by an earlier run, so
                // the drop doesn't fail on them.
                using (var drop = new NpgsqlCommand("DROP DATABASE IF EXISTS " + DatabaseName + " WITH (FORCE)", connection))
                    drop.ExecuteNonQuery();
                using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, connection))
                    create.ExecuteNonQuery();
            }
            // Set before the Company is created and connected, since neither is given connection
            // details of its own.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            // Makes this company the one ConnectionHolder holds; GetUDFs below is called with no
            // company.
            ConnectionHolder.Initialize(null, company);

            // The table is added under its name without the @ prefix; the user fields and GetUDFs
            // name it @DORBEFEN_ORCM.
            dynamic table = company.GetBusinessObject(BoObjectTypes.oUserTables);
            table.TableName = "DORBEFEN_ORCM";
            table.TableDescription = "Order recommendations";
            table.TableType = BoUTBTableType.bott_NoObject;
            Assert.True(table.Add() == 0, company.GetLastErrorDescription());
            // Only the client's ORCM gets PlanGrp here, so the add-on's table still lacks it.
            AddField(company, "ORCM", "PlanGrp");

            // With PlanGrp on ORCM only, exactly one field is listed for the add-on's table, and
            // it is PlanGrp.
            var copies = UDFInitializer.GetUDFs().Where(f => f.TableName == "@DORBEFEN_ORCM").ToList();
            Assert.Equal(new[] { "PlanGrp" }, copies.Select(f => f.Name).ToArray());

            // Once the add-on's table holds PlanGrp as well, GetUDFs lists nothing for that table.
            AddField(company, "@DORBEFEN_ORCM", "PlanGrp");
            Assert.DoesNotContain(UDFInitializer.GetUDFs(), f => f.TableName == "@DORBEFEN_ORCM");
        }
    }
}
