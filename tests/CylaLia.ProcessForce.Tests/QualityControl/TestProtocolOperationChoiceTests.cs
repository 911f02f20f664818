// The test protocol screen (menu DORBEFEN_51): with the manufacturing order transaction ticked, choosing an
// operation enables "only for MOR with operation"; choosing no operation again unticks and disables it.
using System;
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
    /// Drives the protocol form as the dispatcher loads it for menu DORBEFEN_51, and sets the
    /// operation combo through the client's user actions.
    /// </summary>
    public class TestProtocolOperationChoiceTests
    {
        [Fact]
        public void NoOperationUnticksAndDisablesOnlyForMorWithOperation()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_tpopr", "QualityControl.TestProtocol", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form protocol = FormDispatcher.Dispatch("DORBEFEN_51").LoadForm();
            // The value goes through the client's UserActions.Set with the form, the item and the
            // value, not through the data source, so the combo's handlers react to it.
            MethodInfo set = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true)
                .GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static);
            Action<string, string> userSets = (item, value) => set.Invoke(null, new object[] { protocol, protocol.Items.Item(item), value });
            // Menu 1282 is activated before any item is touched.
            application.ActivateMenuItem("1282");
            // The operation list as a picked revision fills it (an empty entry, then the operations).
            Gui.ValidValues operations = ((Gui.ComboBox)protocol.Items.Item("trsOprCmb").Specific).ValidValues;
            // The empty entry must be among the valid values, or setting "" later would not be a
            // valid choice.
            operations.Add("", "");
            operations.Add("MIX", "Mixing");

            // The manufacturing order transaction is ticked first, because the enabling checked
            // next applies only while it is ticked.
            protocol.Items.Item("trsMOrChk").Click();
            userSets("trsOprCmb", "MIX");
            Assert.True(protocol.Items.Item("trsMWOOChk").Enabled);
            protocol.Items.Item("trsMWOOChk").Click();
            // Holding "Y" before the reset shows that the later untick really clears a stored
            // value.
            Assert.Equal("Y", protocol.DataSources.DBDataSources.Item("@DORBEFEN_OTCL").GetValue("U_TsrOnly4MorWithOperation", 0).Trim());

            // Setting "" picks the empty entry added above.
            userSets("trsOprCmb", "");
            Assert.False(((Gui.CheckBox)protocol.Items.Item("trsMWOOChk").Specific).Checked);
            Assert.False(protocol.Items.Item("trsMWOOChk").Enabled);
        }
    }
}
