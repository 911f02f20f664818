// The maintenance order screen's context menu handler (MaintenanceOrderContextMenuEventHandler): its Duplicate
// entry opens a new order in add mode with the order's header and closes the order it was copied from. A route
// line naming an order gives the copy that order's tasks as route tasks, beside the route tasks of the other lines.
using System.Linq;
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
    /// <summary>
    /// Both cases reach the Duplicate entry through ActivateMenuItem on a menu added by a batch
    /// action, and then inspect the form that becomes active.
    /// </summary>
    public class MaintenanceOrderDuplicateTests
    {
        [Fact]
        public void DuplicateOpensANewOrderWithTheJobScopeAndClosesTheFirst()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_modup", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The entry is added under parent menu 1280 with the UID DORBEFEN_Duplicate, the UID
            // the activation below uses.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var messages = new System.Collections.Generic.List<string>();
            // Every status bar message is kept with its type in front, so the asserts can reject
            // any message starting with smt_Error and show all messages on failure.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            // The first form's UID is kept so the test can later show that this form was closed.
            string first = form.UniqueID;
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Oil change";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Oil change";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            // The order form is selected so it is the active form when the entry is activated.
            form.Select();

            application.ActivateMenuItem("DORBEFEN_Duplicate");

            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            // No open form keeps the first UID, so the original order form is gone. The active
            // form must be a new order form in add mode with the copied job scope.
            Assert.DoesNotContain(application.Forms.Cast<Gui.Form>(), f => f.UniqueID == first);
            Gui.Form copy = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_MainOrd", copy.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, copy.Mode);
            Assert.Equal("Oil change", copy.DataSources.DBDataSources.Item("@DORBEFEN_OMTR").GetValue("U_JobScope", 0).Trim());
        }

        [Fact]
        public void DuplicateKeepsTheRouteTasksOfARouteLinesOrderBesideTheOrdersOwn()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_plantmaintenance_moduproute", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMTR"" (""DocEntry"", ""DocNum"") VALUES (1, 1), (2, 2);
                INSERT INTO ""@DORBEFEN_MTR1"" (""DocEntry"", ""LineId"", ""U_TaskCode"") VALUES (1, 1, 'T1');
                INSERT INTO ""@DORBEFEN_MTR8"" (""DocEntry"", ""LineId"", ""U_Code"", ""U_MICode"", ""U_MO"") VALUES (2, 1, 'R1', 'MI1', '1'), (2, 2, 'R2', 'MI1', '');
                INSERT INTO ""@DORBEFEN_MTR9"" (""DocEntry"", ""LineId"", ""U_MainOrderLineNo"", ""U_TaskCode"") VALUES (2, 1, 1, 'T9'), (2, 2, 2, 'T2');
                INSERT INTO ""@DORBEFEN_MTR10"" (""DocEntry"", ""LineId"", ""U_RouteTaskLineNum"", ""U_CheckCode"") VALUES (2, 1, 1, 'C1')");
            // ClientUser drives the UI through Open and Do, and Open returns the UID of the form
            // it opened.
            var user = new ClientUser();
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/></action></Menus></Application>";
            user.Application.LoadBatchActions(ref menus);
            var errors = new System.Collections.Generic.List<string>();
            user.Application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) errors.Add(text); };
            string order = user.Open("DORBEFEN_MainOrd");
            // Order 2 is found by its DocNum, so the copy starts from a stored order with its
            // route lines and route tasks.
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "2");
            user.Do("press", order, "1");

            user.Application.ActivateMenuItem("DORBEFEN_Duplicate");

            Assert.Equal("", string.Join(" | ", errors));
            Gui.DBDataSource routeTasks = user.Application.Forms.ActiveForm.DataSources.DBDataSources.Item("@DORBEFEN_MTR9");
            Assert.Equal("T1 T2", string.Join(" ", Enumerable.Range(0, routeTasks.Size).Select(i => routeTasks.GetValue("U_TaskCode", i).Trim()).Where(t => t != "")));
        }
    }
}
