/*
 * Checks the item texts screen end to end on a database built for this test with the item text and
 * item text group tables. It connects the UI API and registers the add-on's event handlers, opens
 * the form, adds a text in add mode, reads the stored row back over a direct Npgsql connection,
 * and then switches to find mode to load the same record by its code. Both the direct read and the
 * find step rely on the earlier OK click having stored the row.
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

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// The item texts screen (menu DORBEFEN_39, form DORBEFEN_IText) on a database of its own with
    /// 001's item text object as the install makes it: a text added there is saved and found again by
    /// its text code.
    /// </summary>
    public class ItemTextScreenTests
    {
        /// <summary>
        /// Names the same database that FreshDatabase.Make creates below, so the direct read sees
        /// the rows the form stored.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_item_text";

        [Fact]
        public void AnAddedTextIsSavedAndFoundAgainByItsCode()
        {
            FreshDatabase.Make("sbo_test_item_text", "ItemText", "ItemTextGroup");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_39").LoadForm();
            // The assertion that follows checks that this menu put the form into add mode before
            // any value is typed.
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Gui.DBDataSource text = form.DataSources.DBDataSources.Item("@DORBEFEN_OITX");
            text.SetValue("U_TxtCode", 0, "STORAGE");
            text.SetValue("U_Remarks", 0, "Keep dry, below 25 C.");
            // Item "1" is the form's standard OK button; in add mode the click stores the record.
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // ExecuteScalar returns the first column of the first row, or null when no row
                // matches, so a text that was not stored fails the assertion.
                using (var read = new NpgsqlCommand(@"SELECT ""U_Remarks"" FROM ""@DORBEFEN_OITX"" WHERE ""U_TxtCode"" = 'STORAGE'", db))
                    Assert.Equal("Keep dry, below 25 C.", read.ExecuteScalar());
            }

            // In find mode the next OK click searches by the code written into the data source
            // instead of adding a record.
            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            text.SetValue("U_TxtCode", 0, "STORAGE");
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            // Trim strips any padding the data source keeps around the loaded value before it is
            // compared.
            Assert.Equal("Keep dry, below 25 C.", text.GetValue("U_Remarks", 0).Trim());
        }
    }
}
