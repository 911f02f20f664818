// The complaint screen (menu DORBEFEN_CPL): opened from its menu, its resize handler lays out the
// item, revision, transaction, document and date rows and the reasons matrix without an error.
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
    public class ComplaintScreenLayoutTests
    {
        [Fact]
        public void TheComplaintScreenOpensAndLaysOutWithoutAnError()
        {
            FreshDatabase.Make("sbo_test_smoke5_cpl", "QualityControl.Complaint");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.True(form.Visible);
        }
    }
}
