using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// The resource group screen (menu DORBEFEN_11) on a database of its own with 001's resource
    /// objects: a group added there under its group code is found again by that code.
    /// </summary>
    public class ResourceGroupAddFindTests
    {
        [Fact]
        public void AResourceGroupAddedOnItsScreenIsFoundAgainByItsCode()
        {
            FreshDatabase.Make("sbo_test_resources_rgr", "Resources");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_11").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("grpCodBox").Specific).Value = "PRESSES";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("grpCodBox").Specific).Value = "PRESSES";
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            var header = form.DataSources.DBDataSources.Item("@DORBEFEN_ORGR");
            Assert.Equal("PRESSES", header.GetValue("U_RscGrpCode", 0).Trim());
            // The key the data handler gave the group on add.
            Assert.NotEqual("", header.GetValue("Code", 0).Trim());
        }
    }
}
