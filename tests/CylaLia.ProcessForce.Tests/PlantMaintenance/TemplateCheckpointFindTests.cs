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
    /// The template checkpoint screen (menu DORBEFEN_TempCheck) on a database of its own with 001's
    /// template checkpoint object: a checkpoint added there with the table's defaults (follow-up
    /// source, maintenance order status) is found and loaded again without an error.
    /// </summary>
    public class TemplateCheckpointFindTests
    {
        [Fact]
        public void ACheckpointAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_pm_tch_find", "PlantMaintenance.TemplateCheckpoint");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("AspDescTbx").Specific).Value = "Oil level";
            form.Items.Item("1").Click();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("AspDescTbx").Specific).Value = "Oil level";
            form.Items.Item("1").Click();

            Assert.Empty(messages);
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCH");
            Assert.Equal("Oil level", header.GetValue("U_AspectDescription", 0).Trim());
            // The key the data handler gave the checkpoint on add.
            Assert.NotEqual("", header.GetValue("Code", 0).Trim());
        }
    }
}
