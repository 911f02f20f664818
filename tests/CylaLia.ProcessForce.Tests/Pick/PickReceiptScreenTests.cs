using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick receipt screen (menu DORBEFEN_53) on a database of its own with 001's pick receipt
    /// object: a pick receipt added there (numbered by the screen from its default series) is found
    /// again in find mode by its number (its data handler PickReceiptDataEventHandler adds and loads it). The
    /// screen opens past the form resizer its item handler (PickReceiptEventHandler) gives, which reads the
    /// general settings (001's configuration object) when the receipt is saved.
    /// </summary>
    public class PickReceiptScreenTests
    {
        [Fact]
        public void APickReceiptAddedOnItsScreenIsFoundByItsNumber()
        {
            var company = FreshDatabase.Make("sbo_test_pick_receipt_screen", "PickReceipt", "Configuration");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            Assert.DoesNotContain(messages, m => m.Contains("FormInitError"));
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            string docNum = ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value;
            ((Gui.EditText)form.Items.Item("porRmkBox").Specific).Value = "first receipt";
            form.Items.Item("1").Click();
            Assert.Contains("smt_Success Operation completed successfully", messages);

            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = docNum;
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("first receipt", form.DataSources.DBDataSources.Item("@DORBEFEN_OPRE").GetValue("U_Remarks", 0).Trim());
        }
    }
}
