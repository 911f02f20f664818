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
    /// The maintenance order template screen (menu DORBEFEN_MainOrdTemp) on a database of its own with
    /// 001's template object: it opens with its lists filled, a template added there is found again by
    /// its code, with its code box locked (the data handler moves on to the job scope box); added without
    /// hours per day, it is stored with 8 hours (as whole seconds).
    /// </summary>
    public class MaintenanceOrderTemplateAddFindTests
    {
        [Fact]
        public void ATemplateAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_pm_mot", "PlantMaintenance.MaintenanceOrderTemplate", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Priority");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrdTmp").LoadForm();
            Assert.True(messages.Count == 0, string.Join(" | ", messages));
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SEAL";
            ((Gui.EditText)form.Items.Item("JobScTbx").Specific).Value = "Replace the pump seal";
            form.Items.Item("1").Click();
            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SEAL";
            form.Items.Item("1").Click();

            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Replace the pump seal", form.DataSources.DBDataSources.Item("@DORBEFEN_OMOT").GetValue("U_JobScope", 0).Trim());
            Assert.Equal(8 * 3600, int.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_OMOT").GetValue("U_HoursPerDay", 0).Trim()));
            Assert.False(form.Items.Item("CodeTbx").Enabled);
        }
    }
}
