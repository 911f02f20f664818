// The maintenance order screen's link handler (MaintenanceOrderEventHandler.OnMatrixLinkPressedBefore) on the route orders matrix:
// the link of a route order line's MODoc cell asks for the maintenance order screen's menu entry, to show the
// order the line names (U_MO) (the entry passes the licence check first, refused by the stand-in licence server).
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
    public class MaintenanceOrderRouteOrderLinkTests
    {
        /// <summary>
        /// Loads two route lines into the route orders matrix, of which only the second names an
        /// order. It then presses the MODoc link of each line, and exactly one menu request must
        /// follow.
        /// </summary>
        [Fact]
        public void TheRouteOrderLineLinkAsksForTheOrderScreenOnlyWhenTheLineNamesAnOrder()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_molnk", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The batch action adds a menu with UID DORBEFEN_MainOrd, so there is an entry for the
            // link to ask for.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_MainOrd\" FatherUID=\"4352\" String=\"Maintenance Order\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // Each DORBEFEN_ menu is recorded on its before-action pass. bubble stays true so the
            // request still reaches the application.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            Gui.DBDataSource routes = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR8");
            // Clear drops any record the form started with, so the matrix holds just the two lines
            // inserted here.
            routes.Clear();
            routes.InsertRecord(0);
            routes.SetValue("U_Code", 0, "ROUTE1");
            routes.InsertRecord(1);
            routes.SetValue("U_Code", 1, "ROUTE2");
            routes.SetValue("U_MO", 1, "2");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_MTR8").Specific).LoadFromDataSource();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Row 1 names no order, so its link must ask for nothing. Row 2 names order 2, so its
            // link must ask for the screen once.
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "DORBEFEN_MTR8", "MODoc", "1" } });
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "DORBEFEN_MTR8", "MODoc", "2" } });

            // The comparison is exact. Nothing comes from row 1, one request comes from row 2, and
            // no other DORBEFEN_ menu may appear.
            Assert.Equal(new[] { "DORBEFEN_MainOrd" }, asked);
        }
    }
}
