/*
 * One fact adds SUBITEM with an R1 line, finds it again, opens that line's configuration grid and
 * saves new remarks. The form is driven directly through its items and matrix cells, except for
 * the remarks, which are set through the reflected non-public UserActions.Set. The result is read
 * back over a separate Npgsql connection to the same database name given to FreshDatabase.Make.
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

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// The substitutes screen (menu DORBEFEN_Substitute): on an entry found again, a click on a
    /// revision line opens that revision's BOM configuration grid, and remarks typed then are saved
    /// by the update (both read the emptied configuration table first, as nothing loaded).
    /// </summary>
    public class SubstituteUpdateTests
    {
        [Fact]
        public void AFoundEntryOpensItsRevisionsGridAndSavesItsChangedRemarks()
        {
            // This name must match the database named in the connection string used for the
            // read-back below.
            FreshDatabase.Make("sbo_test_inventory_subst", "Substitute");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Substitute").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SUBITEM";
            var lines = (Gui.Matrix)form.Items.Item("DORBEFEN_SIT1").Specific;
            lines.AddRow();
            ((Gui.EditText)lines.Columns.Item("ItemRev").Cells.Item(1).Specific).Value = "R1";
            ((Gui.EditText)lines.Columns.Item("SItemCode").Cells.Item(1).Specific).Value = "ALTITEM";
            // In add mode, item 1 saves the entry. Menu 1281 followed by the code and a second
            // click finds it again.
            form.Items.Item("1").Click();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SUBITEM";
            form.Items.Item("1").Click();

            // Clicking the RowNo cell of row 1 must enable DataMtx and give it exactly one row.
            lines.Columns.Item("RowNo").Cells.Item(1).Click();
            Assert.True(form.Items.Item("DataMtx").Enabled);
            Assert.Equal(1, ((Gui.Matrix)form.Items.Item("DataMtx").Specific).RowCount);
            // UserActions.Set enters the remarks text on the RmkTbx item, so the press of item 1
            // that follows has changed remarks to save.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions").GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { form, form.Items.Item("RmkTbx"), "Use ALTITEM first" });
            form.Items.Item("1").Click();

            // After the update, the form is back in OK mode, and the stored U_Remarks must equal
            // the text that was set.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_inventory_subst"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_Remarks"" FROM ""@DORBEFEN_OSIT"" WHERE ""Code"" = 'SUBITEM'", db))
                    Assert.Equal("Use ALTITEM first", read.ExecuteScalar());
            }
        }
    }
}
