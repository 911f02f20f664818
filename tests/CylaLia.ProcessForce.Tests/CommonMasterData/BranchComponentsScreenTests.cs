/*
 * Tests the branch components screen against a PostgreSQL database of its own. The constructor
 * creates the database when it is missing, connects a Company, adds the two OBPL user fields when
 * absent and resets the branch, item and bill tables. Each test then connects the UI application,
 * registers the add-on's event handlers, loads the screen through FormDispatcher, fills the first
 * matrix row, presses OK and reads the saved rows back through Scalar. Dispose disconnects the
 * Company after each test.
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

namespace CylaLia.ProcessForce.Tests.CommonMasterData
{
    /// <summary>
    /// The branch components screen (menu BranchComp, form DORBEFEN_BranchComp) on a database of its
    /// own with one branch and two items; the screen is opened behind the licence check, as its menu
    /// entry would open it once the licence is granted.
    /// </summary>
    public class BranchComponentsScreenTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_commonmasterdata_bom5";
        readonly Company company;

        /// <summary>
        /// Opens a new connection for each call and returns the first column of the first row, or
        /// null when there is no row. The reset script, whose result is ignored, runs through it
        /// too.
        /// </summary>
        static object Scalar(string sql)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var command = new NpgsqlCommand(sql, db))
                    return command.ExecuteScalar();
            }
        }

        public BranchComponentsScreenTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // The database is created only when pg_database has no row of that name, so later
                // runs reuse it and rely on the reset below for a known state.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_commonmasterdata_bom5'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_commonmasterdata_bom5", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            foreach (var name in new[] { "DefaultComp", "DefaultFinalComp" })
            {
                // A matching information_schema column means an earlier run already added the user
                // field, so adding it again is skipped.
                if (Scalar("SELECT 1 FROM information_schema.columns WHERE table_name = 'OBPL' AND column_name = 'U_" + name + "'") != null)
                    continue;
                var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                field.TableName = "OBPL";
                field.Name = name;
                field.Description = name;
                field.Type = BoFieldTypes.db_Alpha;
                field.EditSize = 50;
                Assert.Equal(0, field.Add());
            }
            // The bill lines (ITT1) and bills (OITT) are emptied along with branches and items, so
            // a bill left by an earlier test cannot show up in the join at 616.
            Scalar(@"DELETE FROM ""ITT1""; DELETE FROM ""OITT""; DELETE FROM ""OBPL""; DELETE FROM ""OITM"";
                INSERT INTO ""OBPL"" (""BPLId"", ""BPLName"", ""Disabled"", ""MainBPL"", ""DflWhs"") VALUES (1, 'Main', 'N', 'Y', '01');
                INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""DfltWH"") VALUES ('COMP', 'Component', '01'), ('FINAL', 'Final component', '01');");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void TheBranchsComponentsAreSavedOnOkAndTheFinalComponentGetsABillOfMaterials()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("BranchComp").LoadForm();
            var matrix = (Gui.Matrix)form.Items.Item("DataMtx").Specific;
            // The matrix shows one row per branch, so the single inserted branch gives RowCount 1
            // and BranchId "1".
            Assert.Equal(1, matrix.RowCount);
            Assert.Equal("1", matrix.Columns.Item("BranchId").Cells.Item(1).Specific.Value);

            matrix.Columns.Item("Component").Cells.Item(1).Specific.Value = "COMP";
            matrix.Columns.Item("FComponent").Cells.Item(1).Specific.Value = "FINAL";
            // The mode is set to update before OK is clicked, so the click is handled as a save.
            form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            form.Items.Item("1").Click();

            Assert.Equal("COMP FINAL", Scalar(@"SELECT concat_ws(' ', ""U_DefaultComp"", ""U_DefaultFinalComp"") FROM ""OBPL"" WHERE ""BPLId"" = 1"));
            // Expected trace: bill FINAL, header quantity 1 and warehouse 01 (the branch's
            // DflWhs), with one line COMP of quantity 1.
            Assert.Equal("FINAL 1 01 COMP 1", Scalar(@"SELECT concat_ws(' ', T0.""Code"", CAST(T0.""Qauntity"" AS integer), T0.""ToWH"", T1.""Code"", CAST(T1.""Quantity"" AS integer)) FROM ""OITT"" T0 JOIN ""ITT1"" T1 ON T1.""Father"" = T0.""Code"""));
        }

        [Fact]
        public void AComponentPickedInABranchsRowIsSavedOnOk()
        {
            // COMP's inventory, sales, purchase and asset flags are cleared before it is picked in
            // the matrix.
            Scalar(@"UPDATE ""OITM"" SET ""InvntItem"" = 'N', ""SellItem"" = 'N', ""PrchseItem"" = 'N', ""AssetItem"" = 'N' WHERE ""ItemCode"" = 'COMP'");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("BranchComp").LoadForm();
            // Commands.Run is looked up by reflection and given the application, a command name
            // and its arguments. Here the value comes from a choose on row 1's Component cell
            // followed by a press of OK, with no explicit mode change.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "choose", new System.Collections.Generic.List<string> { form.UniqueID, "DataMtx", "Component", "1", "COMP" } });
            run.Invoke(null, new object[] { application, "press", new System.Collections.Generic.List<string> { form.UniqueID, "1" } });

            Assert.Equal("COMP", Scalar(@"SELECT ""U_DefaultComp"" FROM ""OBPL"" WHERE ""BPLId"" = 1"));
        }
    }
}
