/*
 * Checks the material list choose-from-list conditions built by
 * PlantMaintenanceTools.GetMaterialListChooseFromListConditions against a small hand-made
 * @DORBEFEN_OMLT table. The constructor creates the database when missing, rebuilds the table and
 * connects a DI Company that ConnectionHolder then holds. Filter finds the tools type by its
 * assembly-qualified name and invokes the static method by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The material list choose-from-list filter of the plant maintenance screens: the codes of the
    /// class's material lists, read from @DORBEFEN_OMLT, on a database of its own.
    /// </summary>
    public class MaterialListFilterTests
    {
        /// <summary>
        /// Also set as SBO_DI_CONNECTION before the Company connects.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pm_mlt";

        /// <summary>
        /// xUnit builds a new instance for each test, so the table is dropped and refilled before
        /// every test.
        /// </summary>
        public MaterialListFilterTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // CREATE DATABASE cannot run from inside the database being created, so existence
                // is checked from the postgres database.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pm_mlt'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pm_mlt", admin))
                            create.ExecuteNonQuery();
            }
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The table ends up holding exactly ML1 and ML3 in class PUMP and ML2 in class
                // FAN.
                using (var cmd = new NpgsqlCommand(
                    "DROP TABLE IF EXISTS \"@DORBEFEN_OMLT\"; CREATE TABLE \"@DORBEFEN_OMLT\" (\"Code\" varchar(50), \"U_Class\" varchar(50));" +
                    "INSERT INTO \"@DORBEFEN_OMLT\" VALUES ('ML1', 'PUMP'), ('ML2', 'FAN'), ('ML3', 'PUMP');", db))
                    cmd.ExecuteNonQuery();
            }
            var company = new Company();
            // Connect returns 0 on success; any other code fails the test here.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
        }

        static Gui.Conditions Filter(string classCode)
        {
            var tools = Type.GetType("CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools, CylaLia.ProcessForce.UI", true);
            return (Gui.Conditions)tools.GetMethod("GetMaterialListChooseFromListConditions", BindingFlags.Public | BindingFlags.Static)
                .Invoke(null, new object[] { classCode });
        }

        [Fact]
        public void TheClassLimitsTheListToItsMaterialLists()
        {
            // Each condition carries one list code; sorting makes the check independent of query
            // order. PUMP gives ML1 and ML3, while ML2 is FAN.
            var values = Filter("PUMP").Cast<Gui.Condition>().Select(c => c.CondVal).OrderBy(v => v).ToList();
            Assert.Equal(new List<string> { "ML1", "ML3" }, values);
        }

        [Fact]
        public void AClassWithoutListsOffersNothing()
        {
            // A class with no lists yields a single condition with an empty value rather than an
            // empty collection.
            var conditions = Filter("NONE").Cast<Gui.Condition>().ToList();
            Assert.Single(conditions);
            Assert.Equal("", conditions[0].CondVal);
        }
    }
}
