// The maintenance order template screen's link handler: the link of a task line asks for the task
// screen's menu entry (which passes the licence check first, refused by the stand-in licence server).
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
    public class MaintenanceOrderTemplateTaskLinkTests
    {
        [Fact]
        public void TheTaskLineLinkAsksForTheTaskScreen()
        {
            // The database name differs from the one the route and checklist link test uses, so
            // the two tests do not share tables.
            FreshDatabase.Make("sbo_test_plantmaintenance_motlnk2", "PlantMaintenance.MaintenanceOrderTemplate", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Priority");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Only the task screen's entry is added; its UID is the single value the assertion
            // expects.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_Task\" FatherUID=\"4352\" String=\"Tasks\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // Records each DORBEFEN_ UID once per activation, in the before-action phase, and lets
            // the event bubble on.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrdTmp").LoadForm();
            Gui.DBDataSource tasks = form.DataSources.DBDataSources.Item("@DORBEFEN_MOT1");
            // Cleared so the one inserted record, task code T1, lands on matrix row 1 and the link
            // has a value to follow.
            tasks.Clear();
            tasks.InsertRecord(0);
            tasks.SetValue("U_TaskCode", 0, "T1");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_MOT1").Specific).LoadFromDataSource();
            // Commands.Run is non-public and reached by reflection; the arguments are form id,
            // matrix item, column TaskCode and row 1.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "DORBEFEN_MOT1", "TaskCode", "1" } });

            // Exactly one request; any other DORBEFEN_ menu the handler activated would also be
            // recorded and fail this check.
            Assert.Equal(new[] { "DORBEFEN_Task" }, asked);
        }
    }
}
