// The complaint screen's folders (cplActTab, cplNotTab, cplAttTab, tabDash): pressing one shows its pane,
// and the attachments folder gives the row settings to the attachments matrix.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// One xUnit test presses each folder of the complaint screen in turn and checks the pane level
    /// it switches to.
    /// </summary>
    public class ComplaintFolderTests
    {
        [Fact]
        public void EachFolderShowsItsPane()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_cplfld", "QualityControl.Complaint");
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Commands.Run is non-public, so it is found once by reflection and reused for
                // each press.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
                // Expected pane levels by folder: 2, 3, 21 and 4. The attachments folder comes
                // last, so the matrix check after the loop sees the settings it set.
                var panes = new Dictionary<string, int> { { "cplActTab", 2 }, { "cplNotTab", 3 }, { "tabDash", 21 }, { "cplAttTab", 4 } };
                foreach (var tab in panes)
                {
                    run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, tab.Key } });
                    // Each press is checked at once, so a folder that leaves the pane unchanged
                    // fails at its own step.
                    Assert.Equal(tab.Value, form.PaneLevel);
                }
                // The attachments matrix must be the matrix that the form's row settings apply to.
                Assert.Equal("cplAttMtx", form.Settings.MatrixUID);
            }
            finally
            {
                // Disconnects the DI company even when an assert failed.
                company.Disconnect();
            }
        }
    }
}
