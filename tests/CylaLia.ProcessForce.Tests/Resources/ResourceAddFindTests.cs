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
    /// The resource screen (menu DORBEFEN_12) on a database of its own with 001's resource objects:
    /// a resource added there through its data handler is found again by its code.
    /// </summary>
    public class ResourceAddFindTests
    {
        [Fact]
        public void AResourceAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_md_rsc", "Resources", "Calendars.ResourceCalendar", "ResourcesAccounting");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value = "PRESS01";
            ((Gui.EditText)form.Items.Item("rscNamBox").Specific).Value = "Press one";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value = "PRESS01";
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Press one", form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").GetValue("U_RscName", 0).Trim());
        }
    }
}
