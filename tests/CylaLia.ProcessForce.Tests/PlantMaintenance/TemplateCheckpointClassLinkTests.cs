/*
 * Checks that the template checkpoint form's MiClassLnk opens a DORBEFEN_Class form only once
 * MiClassTbx holds a value. The open class forms are counted after menu 1282 is activated. A click
 * with the class empty must leave that count unchanged, and a click after PUMPS is typed must add
 * exactly one form. The database is made with only the template checkpoint and class objects, and
 * no rows are seeded.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The template checkpoint screen's item handler: the link of its maintainable item class opens
    /// the class screen once the checkpoint names a class, and opens nothing while the class is empty.
    /// </summary>
    public class TemplateCheckpointClassLinkTests
    {
        [Fact]
        public void TheClassLinkOpensTheClassScreenOnlyWhenAClassIsSet()
        {
            FreshDatabase.Make("sbo_test_pm_tchlnk", "PlantMaintenance.TemplateCheckpoint", "CommonMasterData.Class");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
            application.ActivateMenuItem("1282");
            // The count serves as a baseline, so class forms opened earlier do not affect either
            // assertion.
            int before = CountOpen(application, "DORBEFEN_Class");
            form.Items.Item("MiClassLnk").Click();
            Assert.Equal(before, CountOpen(application, "DORBEFEN_Class"));

            ((Gui.EditText)form.Items.Item("MiClassTbx").Specific).Value = "PUMPS";
            // PUMPS is never inserted, so the link opens the class screen on the typed value
            // alone.
            form.Items.Item("MiClassLnk").Click();
            Assert.Equal(before + 1, CountOpen(application, "DORBEFEN_Class"));
        }

        /// <summary>
        /// Counts the open forms whose TypeEx matches formType by indexing through
        /// application.Forms; returns 0 when there are none.
        /// </summary>
        private static int CountOpen(Gui.Application application, string formType)
        {
            int count = 0;
            for (int i = 0; i < application.Forms.Count; i++)
                if (application.Forms.Item(i).TypeEx == formType)
                    count++;
            return count;
        }
    }
}
