using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Tools
{
    /// <summary>
    /// The diagnostic session screen (form type DiagSession) with its handler
    /// (DiagnosticSessionEventHandler): Start asks the disclaimer first; answered No, no session
    /// starts and the button still reads Start.
    /// </summary>
    public class DiagnosticSessionScreenTests
    {
        [Fact]
        public void StartAnsweredNoStartsNoSessionAndKeepsTheStartCaption()
        {
            FreshDatabase.Make("sbo_test_tools_diagsession");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DiagSession").LoadForm();
            // The user's answer to the disclaimer, typed ahead: 2 = No.
            var answers = (Queue<int>)typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetField("answers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            answers.Enqueue(2);
            form.Items.Item("Start").Click();

            Assert.False(DiagnosticManager.IsDebugSessionActive());
            Assert.Equal("Start", ((Gui.Button)form.Items.Item("Start").Specific).Caption);
        }
    }
}
