/*
 * Checks add and find on two ingredient screens through one shared helper, plus a type pick on the
 * classifications screen. The helper builds the database and wires the UI, then adds a record by
 * pressing OK in add mode with nothing typed. It reads the table's codes straight from PostgreSQL,
 * then presses OK in find mode and expects that same record to be loaded. The pick test writes one
 * type row, chooses it by Code and reads the header data source.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Ingredients
{
    /// <summary>
    /// The ingredient classifications and daily values screens (menus DORBEFEN_IDTCSS,
    /// DORBEFEN_IDTIDV), each on a database of its own with 001's object: OK in add mode adds an
    /// entry under the table's next code (given by the screen's data handler) and find mode finds it
    /// again.
    /// </summary>
    public class IngredientMasterDataScreenTests
    {
        static void AddAndFind(string database, string tables, string menu, string table)
        {
            FreshDatabase.Make(database, tables);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            application.ActivateMenuItem("1282");
            // Nothing is typed before OK, so the code the new row gets comes from the screen
            // itself.
            form.Items.Item("1").Click();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                // string_agg joins every Code with commas, so "1" means a single row with code 1;
                // any second row would add a comma and another code.
                using (var read = new NpgsqlCommand("SELECT string_agg(\"Code\", ',') FROM \"" + table + "\"", db))
                    Assert.Equal("1", read.ExecuteScalar());
            }

            application.ActivateMenuItem("1281");
            // Find with nothing typed; OK mode and code 1 mean the single saved record was loaded.
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("1", form.DataSources.DBDataSources.Item(table).GetValue("Code", 0).Trim());
        }

        [Fact]
        public void AClassificationIsAddedUnderTheNextCodeAndFoundAgain()
        {
            AddAndFind("sbo_test_igd_class_screen", "IngredientClassification", "DORBEFEN_IDTCSS", "@DORBEFEN_OICS");
        }

        // The classification's type box list (CFL_IGDClassTpe, over 001's classification types) makes the picked type the classification's.
        [Fact]
        public void APickedTypeBecomesTheClassificationsType()
        {
            // Type row Code 4 carries U_Code ORIGIN, the value the classification must take.
            Company company = FreshDatabase.Make("sbo_test_ingredients_igdcltp", "IngredientClassification", "IngredientClassificationType");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery("INSERT INTO \"@DORBEFEN_OICT\" (\"Code\", \"Name\", \"U_Code\") VALUES ('4', '4', 'ORIGIN')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTCSS").LoadForm();
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ClsTpeTbx", "4" } });

            Assert.Equal("ORIGIN", form.DataSources.DBDataSources.Item("@DORBEFEN_OICS").GetValue("U_ClassType", 0).Trim());
            // Disconnects the Company returned by Make, which the helper's tests do not keep.
            company.Disconnect();
        }

        [Fact]
        public void ADailyValueIsAddedUnderTheNextCodeAndFoundAgain()
        {
            AddAndFind("sbo_test_igd_dv_screen", "Ingredients", "DORBEFEN_IDTIDV", "@DORBEFEN_OIDV");
        }
    }
}
