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
    /// <summary>
    /// The maintenance order screen (menu DORBEFEN_MainOrd) on a database of its own with 001's
    /// maintenance order object: it opens in add mode with its lists filled, an
    /// order added there at once (without the Add menu entry) is found again by its job scope.
    /// </summary>
    public class MaintenanceOrderAddFindTests
    {
        [Fact]
        public void AnOrderAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_pm_mo", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            Assert.True(messages.Count == 0, string.Join(" | ", messages));
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Replace the pump seal";
            form.Items.Item("1").Click();
            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("JobScpTbx").Specific).Value = "Replace the pump seal";
            form.Items.Item("1").Click();

            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR");
            Assert.Equal("Replace the pump seal", header.GetValue("U_JobScope", 0).Trim());
            Assert.NotEqual("", header.GetValue("DocEntry", 0).Trim());
        }
    }
}
