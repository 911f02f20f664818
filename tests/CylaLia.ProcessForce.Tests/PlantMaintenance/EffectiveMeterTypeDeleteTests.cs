/*
 * Checks the effective meter type screen's rules for deleting and editing types. The constructor,
 * which xUnit runs before each test, points the DI connection at a PostgreSQL database, creates it
 * if missing and rebuilds three minimal tables. CanDelete then calls the context menu
 * initializer's non-public CanDelete on a one-row table for the codes HOURS and KM. The third test
 * opens the screen itself on a separate FreshDatabase database and reads refused cell edits from
 * the client's output.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.Core.Connection;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The effective meter type screen's right click offers Delete Row only for a type that no
    /// maintainable item's effective meters, PM schedule's serviced items or maintenance order name;
    /// on a database of its own.
    /// </summary>
    public class EffectiveMeterTypeDeleteTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pm_emt";

        public EffectiveMeterTypeDeleteTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // pg_database is checked first because CREATE DATABASE fails when the database
                // already exists, so a second run would otherwise throw.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pm_emt'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pm_emt", admin))
                            create.ExecuteNonQuery();
            }
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Each table is dropped and recreated so that rows left from an earlier run cannot
                // change the result. Only @DORBEFEN_MIT1 gets a row, naming HOURS for item PUMP1,
                // so HOURS is in use and KM is named nowhere.
                using (var cmd = new NpgsqlCommand(
                    "DROP TABLE IF EXISTS \"@DORBEFEN_MIT1\"; CREATE TABLE \"@DORBEFEN_MIT1\" (\"Code\" varchar(50), \"U_EMType\" varchar(50));" +
                    "DROP TABLE IF EXISTS \"@DORBEFEN_PMS1\"; CREATE TABLE \"@DORBEFEN_PMS1\" (\"Code\" varchar(50), \"U_EMType\" varchar(50));" +
                    "DROP TABLE IF EXISTS \"@DORBEFEN_OMTR\"; CREATE TABLE \"@DORBEFEN_OMTR\" (\"DocEntry\" integer, \"U_PmSchEMType\" varchar(50));" +
                    "INSERT INTO \"@DORBEFEN_MIT1\" VALUES ('PUMP1', 'HOURS');", db))
                    cmd.ExecuteNonQuery();
            }
            var company = new Company();
            // Connect must return 0 before the company is handed to ConnectionHolder; otherwise
            // the constructor fails and no test runs.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
        }

        /// <summary>
        /// Builds a throwaway form whose Types table holds the code in a single Code column. It
        /// creates the initializer through its non-public constructor, Type.GetType with true
        /// throwing if the type can't be found, and calls its non-public CanDelete with the table
        /// and 1. The bool that comes back is the test's result.
        /// </summary>
        static bool CanDelete(string code)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Form form = api.GetApplication().Forms.Add("EMTypeTest");
            Gui.DataTable table = form.DataSources.DataTables.Add("Types");
            table.ExecuteQuery("SELECT '" + code + "' AS \"Code\"");
            var initializerType = Type.GetType("CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EffectiveMeterType.EffectiveMeterTypeContextMenuInitializer, CylaLia.ProcessForce.UI", true);
            object initializer = Activator.CreateInstance(initializerType, true);
            return (bool)initializerType.GetMethod("CanDelete", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(initializer, new object[] { table, 1 });
        }

        [Fact]
        public void ATypeAMaintainableItemMetersCannotBeDeleted()
        {
            Assert.False(CanDelete("HOURS"));
        }

        [Fact]
        public void ATypeNothingNamesCanBeDeleted()
        {
            Assert.True(CanDelete("KM"));
        }

        // The screen (menu DORBEFEN_EMType) locks the code of each loaded type, its column 1 after the row number
        // column RowNo (column 0), while the name stays editable.
        [Fact]
        public void ALoadedTypesCodeIsLockedAndItsNameIsNot()
        {
            // This test does not use the constructor's tables. It builds its own database with the
            // effective meter type object and disconnects it in finally, even if an assert fails.
            Company company = CylaLia.ProcessForce.Tests.API.FreshDatabase.Make("sbo_test_plantmaintenance_emt", "PlantMaintenance.EffectiveMeterType");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery("INSERT INTO \"@DORBEFEN_OEMT\" (\"Code\", \"Name\", \"U_TypeName\") VALUES ('KM', 'KM', 'Kilometres')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();

                // What the stand-in client refuses is read from its output.
                PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
                // The client's non-public static Out property is pointed at a StringWriter only
                // for the two edits. It is then set back to Console.Out, so later output is not
                // swallowed.
                var log = new System.IO.StringWriter();
                output.SetValue(null, log);
                foreach (var col in new[] { "Code", "TypeName" })
                    run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DataMtx", col, "1", "MILES" } });
                output.SetValue(null, Console.Out);

                // Of the two edits only the Code one is refused, so the log holds exactly that one
                // line, while the TypeName cell takes MILES.
                Assert.Equal("ERROR: cell Code 1 is not editable", log.ToString().Trim());
                Assert.Equal("MILES", ((Gui.Matrix)form.Items.Item("DataMtx").Specific).Columns.Item("TypeName").Cells.Item(1).Specific.Value);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
