// The maintenance order template screen's link handler: the physical item of a checklist line and the
// template and item of a route template line ask for the maintainable item and template screens' menu
// entries (each passes the licence check first, refused by the stand-in licence server).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class MaintenanceOrderTemplateLineLinksTests
    {
        [Fact]
        public void ThePhysicalItemAndRouteTemplateLinksAskForTheirScreens()
        {
            // The database name differs from the one the task line test uses, so each test builds
            // and reads its own tables.
            FreshDatabase.Make("sbo_test_plantmaintenance_motlnk", "PlantMaintenance.MaintenanceOrderTemplate", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Priority");
            // Connects to the UI session, gives the application to ConnectionHolder, loads the UI
            // assembly and registers item and menu events, so the dispatched form comes up with
            // its link handler attached.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Adds the two menu entries under parent 4352 so the link handler has UIDs to
            // activate; the assertion expects exactly these UIDs.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_MainItem\" FatherUID=\"4352\" String=\"Items\"/>" +
                "<Menu UniqueID=\"DORBEFEN_MainOrdTemp\" FatherUID=\"4352\" String=\"Templates\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // Records each DORBEFEN_ menu UID in its before-action phase only, so one activation
            // is recorded once; bubble stays true so the event still carries on to its other
            // handlers.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrdTmp").LoadForm();
            // Commands.Run is non-public and is fetched by reflection; it drives the UI from a
            // command name and an argument list of form id, item, column and row.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The checklist matrix reads from a data table, so the value goes there and the matrix
            // is reloaded before its row 1 has a value to link from.
            Gui.DataTable checklist = form.DataSources.DataTables.Item("Checklist");
            checklist.Rows.Add();
            checklist.SetValue("PhsMICode", 0, "PUMP1");
            ((Gui.Matrix)form.Items.Item("CheckMtx").Specific).LoadFromDataSource();
            form.Select();
            // Follows the link on row 1 of the physical item column, which gives the first
            // expected UID, DORBEFEN_MainItem.
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "CheckMtx", "PhsMICode", "1" } });

            Gui.DBDataSource routes = form.DataSources.DBDataSources.Item("@DORBEFEN_MOT6");
            // Clearing first makes the single inserted route record row 1 of the matrix.
            routes.Clear();
            routes.InsertRecord(0);
            routes.SetValue("U_TemplateCode", 0, "T2");
            routes.SetValue("U_MICode", 0, "PUMP2");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_MOT6").Specific).LoadFromDataSource();
            form.Select();
            // The template column is followed before the item column, which fixes the order of the
            // last two expected UIDs.
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "DORBEFEN_MOT6", "TempCode", "1" } });
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "DORBEFEN_MOT6", "MICode", "1" } });

            // Three requests in the order of the three links followed: item, template, item.
            Assert.Equal(new[] { "DORBEFEN_MainItem", "DORBEFEN_MainOrdTemp", "DORBEFEN_MainItem" }, asked);
        }
    }
}
