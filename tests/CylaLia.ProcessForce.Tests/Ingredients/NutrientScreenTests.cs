using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Ingredients
{
    /// <summary>
    /// The nutrients screen (menu DORBEFEN_IDTNUT) on a database of its own with 001's nutrient
    /// object: a nutrient added with a category chosen in the category combo gets the table's next
    /// code from the screen's data handler, is saved with that category and is found again by it.
    /// </summary>
    public class NutrientScreenTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_nutrient_screen";

        static void Run(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void ANutrientAddedWithItsCategoryIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_nutrient_screen", "NutrientMasterData");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The ingredient categories the category combo lists (U_Code, U_Name).
                using (var seed = new NpgsqlCommand(@"CREATE TABLE IF NOT EXISTS ""@DORBEFEN_OIGC"" (""U_Code"" varchar(50), ""U_Name"" varchar(100));
                    INSERT INTO ""@DORBEFEN_OIGC"" VALUES ('VIT', 'Vitamins')", db))
                    seed.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTNUT").LoadForm();
            application.ActivateMenuItem("1282");
            Run(application, "set", form.UniqueID, "tbcCatCode", "VIT");
            Run(application, "press", form.UniqueID, "1");

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT concat(""Code"", ' ', ""U_CatCode"") FROM ""@DORBEFEN_ONUT""", db))
                    Assert.Equal("1 VIT", read.ExecuteScalar());
            }

            application.ActivateMenuItem("1281");
            Run(application, "set", form.UniqueID, "tbcCatCode", "VIT");
            Run(application, "press", form.UniqueID, "1");
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("1", form.DataSources.DBDataSources.Item("@DORBEFEN_ONUT").GetValue("Code", 0).Trim());
        }
    }
}
