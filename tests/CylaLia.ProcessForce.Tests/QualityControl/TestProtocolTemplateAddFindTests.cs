using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The test protocol template screen (menu DORBEFEN_60) on a database of its own with 001's template object:
    /// a template added there through its data handler is stored and found again by its code.
    /// </summary>
    public class TestProtocolTemplateAddFindTests
    {
        [Fact]
        public void ATemplateAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_qc_tptadd", "QualityControl.TestProtocolTemplate");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_60").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("tmpCodTbx").Specific).Value = "VISUAL";
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("tmpCodTbx").Specific).Value = "VISUAL";
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("VISUAL", form.DataSources.DBDataSources.Item("@DORBEFEN_OTPT").GetValue("U_TemplateCode", 0).Trim());
            Assert.False(string.IsNullOrEmpty(form.DataSources.DBDataSources.Item("@DORBEFEN_OTPT").GetValue("Code", 0).Trim()));
        }
    }
}
