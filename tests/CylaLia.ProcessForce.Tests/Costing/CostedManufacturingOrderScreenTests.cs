/*
 * Checks, through the SAPbouiCOM API, that dispatching the costed manufacturing order menu loads a
 * visible form of the expected type that opens on its materials tab, and that pressing the tabs
 * moves the form's matrix setting between RscMtx and MatMtx. Each test does the same setup in the
 * same order: it connects to the UI API, stores the application in ConnectionHolder, loads the UI
 * assembly by name, and then registers events and item events before any form is dispatched. Tab
 * presses go through a helper that calls a non-public command runner in the SAPbouiCOM assembly by
 * reflection.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The costed manufacturing order screen (menu DORBEFEN_CostedMor, form DORBEFEN_CstdMoMts), opened behind
    /// the licence check: it is shown on its materials tab, and its tabs point the form's settings at their matrix.
    /// </summary>
    public class CostedManufacturingOrderScreenTests
    {
        [Fact]
        public void OpensShownOnTheMaterialsTab()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            // Loaded by name before the registration calls below, since nothing in this test
            // references the assembly directly.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedMor").LoadForm();

            Assert.Equal("DORBEFEN_CstdMoMts", form.TypeEx);
            Assert.True(form.Visible);
            Assert.True(((Gui.Folder)form.Items.Item("MatTab").Specific).Selected);
            Assert.Equal(1, form.PaneLevel);
        }

        [Fact]
        public void ResourcesTabPointsTheFormSettingsAtTheResourcesMatrix()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedMor").LoadForm();

            // The second press, back on MatTab, checks that the setting moves both ways and was
            // not just set once by RscTab.
            Run(application, "press", form.UniqueID, "RscTab");
            Assert.Equal("RscMtx", form.Settings.MatrixUID);
            Run(application, "press", form.UniqueID, "MatTab");
            Assert.Equal("MatMtx", form.Settings.MatrixUID);
        }

        /// <summary>
        /// Finds the non-public static Run method on SAPbouiCOM.Commands and invokes it with no
        /// instance. The params array is wrapped in a List&lt;string&gt;, which becomes the invoked
        /// method's third argument after the application and the command name.
        /// </summary>
        static void Run(Gui.Application application, string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new System.Collections.Generic.List<string>(args) });
        }
    }
}
