// The test protocol screen (menu DORBEFEN_51): ticking the goods receipt PO transaction makes the business
// partner box editable, and ticking "use frequency rules" ticks automatic creation with it.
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
    public class TestProtocolTransactionFlagsTests
    {
        [Fact]
        public void TickedFlagsEnableThePartnerAndTurnOnAutomaticCreation()
        {
            // Configuration is created along with the protocol object; the returned Company is not
            // kept, so no disconnect follows.
            FreshDatabase.Make("sbo_test_qualitycontrol_tpflags", "QualityControl.TestProtocol", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_51").LoadForm();
            // In add mode the business partner box starts out disabled.
            application.ActivateMenuItem("1282");
            Assert.False(form.Items.Item("trsBPCTbx").Enabled);

            // The goods receipt PO box is clicked first, then the frequency rules box.
            form.Items.Item("trsGRPOChk").Click();
            form.Items.Item("UseFRCbx").Click();

            // The goods receipt PO tick enables the business partner box.
            Assert.True(form.Items.Item("trsBPCTbx").Enabled);
            // The frequency rules tick also ticks automatic creation, which is never clicked
            // directly.
            Assert.True(((Gui.CheckBox)form.Items.Item("frqACCbx").Specific).Checked);
        }
    }
}
