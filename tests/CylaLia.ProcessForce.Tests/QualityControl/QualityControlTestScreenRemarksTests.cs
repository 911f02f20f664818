/*
 * Adds a QC test through its screen, reads the saved row back with Npgsql, then searches by the
 * remarks alone on the same form object. The add-on's events are registered before the form is
 * loaded, because otherwise its handlers would not see the add or the find. After the search, the
 * form's OK mode and the refilled instructions box show that the saved test was found.
 */
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test screen (menu DORBEFEN_OQCT) on a database of its own with 001's QC test object: a
    /// test added with remarks and instructions typed into their boxes is saved with them and found
    /// again by its remarks.
    /// </summary>
    public class QualityControlTestScreenRemarksTests
    {
        /// <summary>
        /// Must name the database that FreshDatabase.Make creates below, or the check reads another
        /// database.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qct_remarks";

        [Fact]
        public void ATestAddedWithRemarksAndInstructionsIsSavedAndFoundAgain()
        {
            FreshDatabase.Make("sbo_test_qct_remarks", "QualityControl.QualityControlTest");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Second sample";
            ((Gui.EditText)form.Items.Item("InstrTbx").Specific).Value = "Measure twice";
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // concat joins both fields with " / ", and ExecuteScalar returns the first row's
                // value, so the saved test reads "Second sample / Measure twice".
                using (var read = new NpgsqlCommand(@"SELECT concat(""U_Remarks"", ' / ', ""U_Instructions"") FROM ""@DORBEFEN_OQCT""", db))
                    Assert.Equal("Second sample / Measure twice", read.ExecuteScalar());
            }

            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Second sample";
            form.Items.Item("1").Click();
            // OK mode and the instructions loaded back into their box show that the search by
            // remarks alone found the saved test.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Measure twice", ((Gui.EditText)form.Items.Item("InstrTbx").Specific).Value);
        }
    }
}
