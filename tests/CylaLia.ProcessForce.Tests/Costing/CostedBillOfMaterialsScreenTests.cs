/*
 * Checks the screen opened from menu CostedBom against settings written directly into the
 * PostgreSQL database sbo_test_costing. The constructor creates that database when it is missing,
 * prepares the configuration and column settings tables, and connects the company before each
 * test. Sql runs setup statements over short-lived Npgsql connections, and Dispose closes the open
 * screens of this type and disconnects. One test switches U_EnableNewCosting between N and Y and
 * loads the screen after each change. The other stores a serialized saved configuration on an item
 * costing row and opens the static information screen through a menu added for the test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The costed bill of materials screen (menu CostedBom, form DORBEFEN_CstdBlMts) on a database of
    /// its own, opened behind the licence check: its roll-up options are offered only when the new
    /// costing engine is enabled in the general settings (U_EnableNewCosting of @DORBEFEN_CONFIG).
    /// </summary>
    public class CostedBillOfMaterialsScreenTests : IDisposable
    {
        /// <summary>
        /// The environment variable and Sql both use this connection string, so the company and the
        /// direct SQL reach the same database.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_costing";
        readonly Company company;

        /// <summary>
        /// xUnit builds a new instance for every test, so each statement here is repeatable: tables
        /// and columns use IF NOT EXISTS, and the config row is inserted only when the table is
        /// empty.
        /// </summary>
        public CostedBillOfMaterialsScreenTests()
        {
            // The variable is set before the company below is created and connected.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // CREATE DATABASE runs on a connection to the postgres database, because the test
            // database may not exist yet. pg_database is checked first so that an existing
            // database is kept.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_costing'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_costing", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            // Connect returns 0 on success; any other code fails the test here, before any table
            // is touched.
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            Sql(@"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_CONFIG"" (""Code"" varchar(50) PRIMARY KEY)",
                @"ALTER TABLE ""@DORBEFEN_CONFIG"" ADD COLUMN IF NOT EXISTS ""U_EnableNewCosting"" varchar(1)",
                @"INSERT INTO ""@DORBEFEN_CONFIG"" (""Code"") SELECT '1' WHERE NOT EXISTS (SELECT 1 FROM ""@DORBEFEN_CONFIG"")",
                // The column settings the screen keeps when it closes (read once a process on first use).
                @"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_OCBCS"" (""Code"" varchar(50) PRIMARY KEY, ""Name"" varchar(100), ""U_ColumnId"" varchar(50), ""U_ColumnWidth"" int, ""U_IsColumnVisible"" varchar(1))");
        }

        /// <summary>
        /// Sql opens one connection per call and runs the given statements on it in order.
        /// </summary>
        static void Sql(params string[] statements)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                foreach (var sql in statements)
                    using (var command = new NpgsqlCommand(sql, db))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// xUnit calls Dispose after each test. ToList collects the matching forms before any is
        /// closed, and ?. together with the empty list covers a run in which Application was never
        /// set.
        /// </summary>
        public void Dispose()
        {
            // The screens are closed on this database, so that no later test's event reaches them on another.
            foreach (Gui.Form open in ConnectionHolder.Application?.Forms.Cast<Gui.Form>().Where(f => f.TypeEx == "DORBEFEN_CstdBlMts").ToList() ?? new List<Gui.Form>())
                open.Close();
            company.Disconnect();
        }

        [Fact]
        public void RollUpOptionsAreOfferedOnlyWhenTheNewCostingEngineIsEnabled()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The setting is written before the first load and changed before the second, so each
            // load sees the value in force at that moment.
            Sql(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableNewCosting"" = 'N' WHERE ""Code"" = '1'");
            Gui.Form form = FormDispatcher.Dispatch("CostedBom").LoadForm();
            Assert.Equal("DORBEFEN_CstdBlMts", form.TypeEx);
            // With the new engine off, CalcType holds D, the real-cost check box and the
            // calculation type combo are hidden, and the batch size box cannot be edited.
            Assert.Equal("D", form.DataSources.UserDataSources.Item("CalcType").ValueEx);
            Assert.False(form.Items.Item("UseRealCbx").Visible);
            Assert.False(form.Items.Item("ClcTypeCmb").Visible);
            Assert.False(form.Items.Item("BatSizeTbx").Enabled);

            Sql(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableNewCosting"" = 'Y' WHERE ""Code"" = '1'");
            // A second screen is loaded instead of refreshing the first; the first stays open
            // until Dispose closes it.
            form = FormDispatcher.Dispatch("CostedBom").LoadForm();
            Assert.True(form.Items.Item("UseRealCbx").Visible);
            Assert.True(form.Items.Item("ClcTypeCmb").Visible);
            Assert.True(form.Items.Item("BatSizeTbx").Enabled);
        }

        [Fact]
        public void StaticInformationMenuShowsTheConfigurationSavedWithTheItemCosting()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // BatchSize and Yield are saved too but are not checked below.
            var saved = new SavedCostedBomConfiguration { WarehouseCode = "W1", RoutingCode = "R1", Quantity = 2.5, BatchSize = 10, Yield = 95, WereOwnScrapCostsUsed = true };
            var xml = new StringWriter();
            // XmlSerializer turns the object into the XML text that is stored in
            // U_SavedCostedBomConf.
            new XmlSerializer(typeof(SavedCostedBomConfiguration)).Serialize(xml, saved);
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The table is created with the saved configuration column if it is missing, then
                // emptied, so the insert below leaves exactly one row.
                foreach (var sql in new[]
                {
                    @"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_OITC"" (""Code"" varchar(50) PRIMARY KEY, ""Name"" varchar(100), ""U_ItemCode"" varchar(50), ""U_RevCode"" varchar(50), ""U_CostCategoryCode"" varchar(3), ""U_SavedCostedBomConf"" text)",
                    @"DELETE FROM ""@DORBEFEN_OITC""",
                })
                    using (var command = new NpgsqlCommand(sql, db))
                        command.ExecuteNonQuery();
                // The insert has no column list, so its values follow the CREATE TABLE order:
                // Code, Name, item FG, revision R01, category 000 and the XML. The XML goes in as
                // parameter conf, so its quotes and brackets need no escaping in the SQL text.
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OITC"" VALUES ('1', '1', 'FG', 'R01', '000', @conf)", db))
                {
                    insert.Parameters.AddWithValue("conf", xml.ToString());
                    insert.ExecuteNonQuery();
                }
            }

            Gui.Form costed = FormDispatcher.Dispatch("CostedBom").LoadForm();
            // Item, revision and cost category on the screen are set to the stored row's values
            // FG, R01 and 000.
            costed.DataSources.UserDataSources.Item("ItemCode").ValueEx = "FG";
            costed.DataSources.UserDataSources.Item("RevCode").ValueEx = "R01";
            costed.DataSources.UserDataSources.Item("CstCatCode").ValueEx = "000";
            // Menu ShowStatic is added under parent 1280 and then activated, after which the
            // static information screen is the active form.
            string menus = "<Application><Menus><action type=\"add\"><Menu FatherUID=\"1280\" UniqueID=\"ShowStatic\" String=\"Static Information\" Type=\"0\" Position=\"1\"/></action></Menus></Application>";
            ConnectionHolder.Application.LoadBatchActions(ref menus);
            ConnectionHolder.Application.ActivateMenuItem("ShowStatic");

            Gui.Form info = ConnectionHolder.Application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_CstBOMStc", info.TypeEx);
            Assert.Equal("W1", info.DataSources.UserDataSources.Item("WhsCode").ValueEx);
            Assert.Equal("R1", info.DataSources.UserDataSources.Item("RtgCode").ValueEx);
            // Quantity is parsed with the invariant culture, so 2.5 is compared as a number
            // whatever decimals the text carries.
            Assert.Equal(2.5, double.Parse(info.DataSources.UserDataSources.Item("Quantity").ValueEx, CultureInfo.InvariantCulture));
            // WereOwnScrapCostsUsed set to true shows as Y; the other flag, left unset in the
            // saved object, shows as N.
            Assert.Equal("Y", info.DataSources.UserDataSources.Item("WereSCCost").ValueEx);
            Assert.Equal("N", info.DataSources.UserDataSources.Item("WereRMCost").ValueEx);
        }
    }
}
