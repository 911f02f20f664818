// The maintenance order screen's context menu handler (MaintenanceOrderContextMenuEventHandler): its Duplicate
// entry opens a new order in add mode with the order's header and closes the order it was copied from.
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
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var messages = new System.Collections.Generic.List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            string first = form.UniqueID;
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Oil change";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Oil change";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            form.Select();

            application.ActivateMenuItem("DORBEFEN_Duplicate");

            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            Assert.DoesNotContain(application.Forms.Cast<Gui.Form>(), f => f.UniqueID == first);
            Gui.Form copy = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_MainOrd", copy.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, copy.Mode);
            Assert.Equal("Oil change", copy.DataSources.DBDataSources.Item("@DORBEFEN_OMTR").GetValue("U_JobScope", 0).Trim());
        }
    }
}
