// The PM schedule screen's item handler: the header's link arrows open the class, category and meter type
// screens, the user screen and ask for the maintainable item, order template and material list screens'
// menu entries (each passes the licence check first, refused by the stand-in licence server); the links
// of the checklist, route task, route checklist, route material and tool lines and of the material lines
// ask for or open the screens of the values they show.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class ScheduleHeaderAndRouteLinksTests
    {
        /// <summary>
        /// Open builds the database from the given table names, connects the UI and registers the
        /// handlers. It adds seven DORBEFEN_ menu entries so that a link asking for one of them
        /// raises a menu event. Each such request is appended to asked, and the application is
        /// returned for inspecting open forms.
        /// </summary>
        private static Gui.Application Open(string database, List<string> asked, params string[] tableNamespaces)
        {
            FreshDatabase.Make(database, tableNamespaces);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Each entry goes under father 4352 and is labelled with its own ID. LoadBatchActions
            // takes the XML by reference.
            string menus = "<Application><Menus><action type=\"add\">" + string.Concat(new[] { "DORBEFEN_MainItem", "DORBEFEN_MainOrdTemp", "DORBEFEN_MatList",
                "DORBEFEN_TempCheck", "DORBEFEN_Task", "DORBEFEN_1", "DORBEFEN_MainOrd" }.Select(m => "<Menu UniqueID=\"" + m + "\" FatherUID=\"4352\" String=\"" + m + "\"/>")) +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            // bubble stays true so the menu action goes on. Only before-action events are
            // recorded, so each request is listed once, in the order it came.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };
            return application;
        }

        [Fact]
        public void TheHeaderLinksOpenOrAskForTheScreensOfTheirValues()
        {
            var asked = new List<string>();
            Gui.Application application = Open("sbo_test_plantmaintenance_pmshdr", asked, "PlantMaintenance", "CommonMasterData");
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OPMS");
            // All eleven header fields are set to X1 before each click, and the schedule form is
            // selected again. Each link then sees a value on a front form, whatever earlier clicks
            // opened.
            foreach (var link in new[] { "PMClassLnk", "SuperLnk", "MiClassLnk", "MiCategLnk", "MiCodeLnk", "MetTypeLnk", "MoTemplLnk", "MoClassLnk", "MoCategLnk", "MatLCodLnk", "MatLClsLnk" })
            {
                foreach (var field in new[] { "U_PMClassCode", "U_Supervisor", "U_MIClassCode", "U_MICategoryCode", "U_MICode", "U_MeterType", "U_MOTemplate",
                    "U_MOClassCode", "U_MOCategoryCode", "U_MaterialListCode", "U_MaterialListClass" })
                    header.SetValue(field, 0, "X1");
                form.Select();
                form.Items.Item(link).Click();
            }
            // Forms after the schedule form in application.Forms are taken as the ones the links
            // opened. The check relies on that collection keeping opening order.
            var opened = application.Forms.Cast<Gui.Form>().SkipWhile(f => f.UniqueID != form.UniqueID).Skip(1).Select(f => f.TypeEx).ToList();
            // Eight forms come from eleven links: PMClassLnk, SuperLnk (type 20700), MiClassLnk,
            // MiCategLnk, MetTypeLnk, MoClassLnk, MoCategLnk and MatLClsLnk, in that order.
            // MiCodeLnk, MoTemplLnk and MatLCodLnk ask for menus instead.
            Assert.Equal(new[] { "DORBEFEN_Class", "20700", "DORBEFEN_Class", "DORBEFEN_Category", "DORBEFEN_EMType", "DORBEFEN_Class", "DORBEFEN_Category", "DORBEFEN_Class" }, opened);
            Assert.Equal(new[] { "DORBEFEN_MainItem", "DORBEFEN_MainOrdTemp", "DORBEFEN_MatList" }, asked);
        }

        [Fact]
        public void TheLinksOfTheListedLinesOpenOrAskForTheScreensOfTheirValues()
        {
            var asked = new List<string>();
            Gui.Application application = Open("sbo_test_plantmaintenance_pmsrte", asked, "PlantMaintenance", "ItemDetails");
            // An item details row (code 7, item I1) and unit KG with entry 5 are written straight
            // to the database for the material and UoM links to find.
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_plantmaintenance_pmsrte"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('7', '7', 'I1');
                    INSERT INTO ""OUOM"" (""UomEntry"", ""UomCode"") VALUES (5, 'KG')", db))
                    fill.ExecuteNonQuery();
            }
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Each entry gives the matrix, its data table (null for the DB data source), the
            // column filled, the column whose link is run and the value. CurrMat fills ItemCode
            // but follows the link of RevCode.
            foreach (var line in new[] { new[] { "CheckMtx", "Checklist", "CheckCode", "CheckCode", "C1" }, new[] { "RouteTasks", "RouteTasks", "TaskCode", "TaskCode", "T1" },
                new[] { "RouteCheck", "RouteCheck", "Findings", "Findings", "F1" }, new[] { "CurrMat", "CurrMat", "ItemCode", "RevCode", "I1" },
                new[] { "CurrTools", "CurrTools", "MO", "MO", "9" }, new[] { "DORBEFEN_PMS9", null, null, "UoM", null } })
            {
                if (line[1] != null)
                {
                    Gui.DataTable table = form.DataSources.DataTables.Item(line[1]);
                    // One row is appended and value set on row 0, so each table is taken to be
                    // empty beforehand.
                    table.Rows.Add();
                    table.SetValue(line[2], 0, line[4]);
                }
                else
                {
                    Gui.DBDataSource materials = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS9");
                    // Clearing before InsertRecord(0) leaves KG as the only material line, shown
                    // as matrix row 1.
                    materials.Clear();
                    materials.InsertRecord(0);
                    materials.SetValue("U_UoM", 0, "KG");
                }
                ((Gui.Matrix)form.Items.Item(line[0]).Specific).LoadFromDataSource();
                form.Select();
                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, line[0], line[3], "1" } });
            }

            // In line order, Checklist, RouteTasks, RouteCheck and CurrTools ask for these four
            // menus. CurrMat and the UoM link of DORBEFEN_PMS9 open the two forms checked next.
            Assert.Equal(new[] { "DORBEFEN_TempCheck", "DORBEFEN_Task", "DORBEFEN_1", "DORBEFEN_MainOrd" }, asked);
            var opened = application.Forms.Cast<Gui.Form>().SkipWhile(f => f.UniqueID != form.UniqueID).Skip(1).Select(f => f.TypeEx).ToList();
            Assert.Equal(new[] { "DORBEFEN_InsFind", "10000199" }, opened);
        }
    }
}
