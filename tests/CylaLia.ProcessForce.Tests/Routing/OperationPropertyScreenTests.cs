using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The operation property screen (menu DORBEFEN_16): a property added there under the code typed
    /// into its code box is found again by that code.
    /// </summary>
    public class OperationPropertyScreenTests
    {
        [Fact]
        public void AnOperationPropertyAddedOnItsScreenIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_s15rtg_oprprp", "OperationProperties", "Wordbook");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_16").LoadForm();
            try
            {
                var messages = new List<string>();
                application.StatusBarEvent += (text, type) => { if (type != Gui.BoStatusBarMessageType.smt_Success) messages.Add(type + " " + text); };
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("oprCodBox").Specific).Value = "TEMP";
                form.Items.Item("1").Click();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("oprCodBox").Specific).Value = "TEMP";
                form.Items.Item("1").Click();

                Assert.Empty(messages);
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("TEMP", form.DataSources.DBDataSources.Item("@DORBEFEN_OPRO").GetValue("U_OprPrpCode", 0).Trim());
            }
            finally
            {
                form.Close();
            }
        }
    }
}
