/*
 * Checks that the structure report lists an item's whole tree, starting from its topmost ancestor,
 * with each item's level and parent. The constructor sets the connection variable, creates the
 * PostgreSQL database if it is missing, connects, adds the items table and its parent field when
 * absent, and rewrites a fixed five-item tree. The test loads the report form, writes an item code
 * into its MiCode source, calls the static loader through reflection and reads the report's data
 * table row by row. Dispose disconnects the company.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The maintainable items structure report (menu DORBEFEN_MIStructReport) on a database of its
    /// own holding the maintainable items table (@DORBEFEN_OMIT with the parent links). The screen
    /// is opened behind the licence check, as its menu entry would open it once the licence is
    /// granted, and the report is loaded for an item as the screen loads it after a pick.
    /// </summary>
    public class MaintainableItemsStructureReportTests : IDisposable
    {
        /// <summary>
        /// The database named here must match the one the constructor checks for and creates.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pm_mis";
        readonly Company company;

        public MaintainableItemsStructureReportTests()
        {
            // The connection string is put in SBO_DI_CONNECTION before the Company is created, so
            // it is in place when Connect runs.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // The server's postgres database is used only to look up the test database in
            // pg_database. CREATE DATABASE runs only when that lookup returns no row, so later
            // runs reuse the existing database.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pm_mis'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pm_mis", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // Connect returns 0 on success, and the constructor stops at this assert otherwise.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            // The table and its single user field are added only when GetByKey finds no table, so
            // the schema is created once per database and left alone on reruns.
            if (!table.GetByKey("DORBEFEN_OMIT"))
            {
                table.TableName = "DORBEFEN_OMIT";
                table.TableDescription = "Maintainable Items";
                table.TableType = BoUTBTableType.bott_MasterData;
                Assert.Equal(0, table.Add());
                var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                // The field names its table with the @ prefix, while the table itself was added
                // without it. The column this creates is the U_ParentMICode that the inserts fill.
                field.TableName = "@DORBEFEN_OMIT";
                field.Name = "ParentMICode";
                field.Description = "Parent MI";
                field.Type = BoFieldTypes.db_Alpha;
                field.EditSize = 50;
                Assert.Equal(0, field.Add());
            }
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Each run deletes all rows and writes the same five items. LINE and OTHER have no
                // parent, PRESS and BELT sit under LINE, and MOTOR sits under PRESS.
                using (var fill = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OMIT"";
INSERT INTO ""@DORBEFEN_OMIT"" (""Code"", ""Name"", ""U_ParentMICode"") VALUES
('LINE', 'Line 1', NULL), ('PRESS', 'Press', 'LINE'), ('MOTOR', 'Press motor', 'PRESS'), ('BELT', 'Belt', 'LINE'), ('OTHER', 'Other plant', NULL)", db))
                    fill.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void TheItemsWholeStructureIsListedFromItsTopWithLevelsAndParents()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MIStructReport").LoadForm();
            form.DataSources.UserDataSources.Item("MiCode").ValueEx = "MOTOR";
            // The loader is a public static method taking the form. It reads the item code from
            // MiCode, set just above.
            ui.GetType("CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItemsStructureReport.MaintainableItemsStructureReportForm")
                .GetMethod("LoadMaintainableItemsStructureReport").Invoke(null, new object[] { form });

            Gui.DataTable rows = form.DataSources.DataTables.Item("MIsRepDt");
            Assert.Equal(4, rows.Rows.Count);
            string listed = "";
            for (int i = 0; i < rows.Rows.Count; i++)
                listed += string.Format("{0}:{1}:{2}|", rows.GetValue("MICode", i), rows.GetValue("Level", i), rows.GetValue("ParMICode", i));
            // From MOTOR the report climbs to PRESS and then to LINE, and lists LINE's whole tree.
            // LINE is at level 0 with an empty parent, BELT and PRESS are at level 1 under LINE,
            // and MOTOR is at level 2 under PRESS. OTHER is a separate top item and is left out,
            // which gives 4 rows. BELT is expected before PRESS even though it was inserted after
            // it.
            Assert.Equal("LINE:0:|BELT:1:LINE|PRESS:1:LINE|MOTOR:2:PRESS|", listed);
        }
    }
}
