// The item details screen (opened from its menu behind the licence check): a record typed in and
// added, found again by its item code, and updated, each through the screen's OK button.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// Each test opens the item details screen on its own database, drives it through the Run, Add
    /// and Find helpers, and checks the outcome with SQL through Field.
    /// </summary>
    public class ItemDetailsSaveTests
    {
        /// <summary>
        /// Set by Open and shared by every helper, so Open has to run first in each test.
        /// </summary>
        private static Gui.Application application;
        private static Company company;

        /// <summary>
        /// Plays one user action through the UI library's non-public Commands.Run, looked up by
        /// reflection on each call. The commands used here are "set" and "press", with the form uid
        /// and item id as arguments.
        /// </summary>
        private static void Run(string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        /// <summary>
        /// The ItemDetails tables are always included, with any extra table groups appended. Open
        /// then connects, registers the handlers and opens the screen through menu entry
        /// DORBEFEN_1.
        /// </summary>
        private static Gui.Form Open(string database, params string[] moreTables)
        {
            company = FreshDatabase.Make(database, new[] { "ItemDetails" }.Concat(moreTables).ToArray());
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return FormDispatcher.Dispatch("DORBEFEN_1").LoadForm();
        }

        /// <summary>
        /// Returns the first column of the first row as text, or null when no row comes back. The
        /// tests also pass INSERT statements through it and ignore the result.
        /// </summary>
        private static string Field(string sql)
        {
            var rs = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery(sql);
            return rs.RecordCount == 0 ? null : rs.Fields.Item(0).Value.ToString();
        }

        /// <summary>
        /// Types the item code and remarks into their boxes and presses button 1. On a screen in
        /// add mode this adds the record.
        /// </summary>
        private static void Add(Gui.Form form, string itemCode, string remarks)
        {
            Run("set", form.UniqueID, "idtItCTbx", itemCode);
            Run("set", form.UniqueID, "idtRmkTbx", remarks);
            Run("press", form.UniqueID, "1");
        }

        [Fact]
        public void AnAddedRecordIsStoredUnderItsItemCode()
        {
            Gui.Form form = Open("sbo_test_itemdetails_add");
            var errors = new List<string>();
            // Collects error messages from the status bar so the test can require that there are
            // none.
            application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) errors.Add(text); };
            Add(form, "ITD-A", "first");
            Assert.Equal("first", Field("SELECT \"U_Remarks\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = 'ITD-A'"));
            Assert.Empty(errors); // the after-add handler finds the object its before-add built
        }

        /// <summary>
        /// Selects the form first so find menu 1281 applies to it, then searches by item code with
        /// button 1.
        /// </summary>
        private static void Find(Gui.Form form, string itemCode)
        {
            form.Select();
            application.ActivateMenuItem("1281");
            Run("set", form.UniqueID, "idtItCTbx", itemCode);
            Run("press", form.UniqueID, "1");
        }

        [Fact]
        public void FindingByItemCodeShowsTheStoredRecord()
        {
            Gui.Form form = Open("sbo_test_itemdetails_find");
            Add(form, "ITD-F", "stored");
            Find(form, "ITD-F");
            // A record found this way leaves the screen in OK mode, with its stored remarks shown.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("stored", ((Gui.EditText)form.Items.Item("idtRmkTbx").Specific).Value.Trim());
        }

        [Fact]
        public void AFoundRecordShowsItsDefaultRevisionAndItsWarehouseRows()
        {
            Gui.Form form = Open("sbo_test_itemdetails_show", "BillOfMaterials");
            Add(form, "ITD-S", "shown");
            // Inserts revision R1 for the stored record, whose Code is looked up by item code. R1
            // is default and costing default, managed by warehouse, with minimum order quantity 7.
            Field("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Default\", \"U_IsCostingDefault\", \"U_ManagInvByWhs\", \"U_MinOrderQty\") "
                + "SELECT \"Code\", 1, 'R1', 'First', 'Y', 'Y', 'Y', 7 FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = 'ITD-S'");
            // One warehouse row for revision R1: warehouse 01 with maximum stock 30.
            Field("INSERT INTO \"@DORBEFEN_IDT13\" (\"Code\", \"LineId\", \"U_ParentItemCode\", \"U_RevisionCode\", \"U_WhsCode\", \"U_MaxStock\") "
                + "SELECT \"Code\", 1, 'ITD-S', 'R1', '01', 30 FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = 'ITD-S'");
            Find(form, "ITD-S");
            // Matrix row 1 is R1 with its costing default box checked, and R1 must be the revision
            // selected in inrevcbx.
            Assert.True(((Gui.CheckBox)((Gui.Matrix)form.Items.Item("idtRevMtx").Specific).Columns.Item("iscDefCol").Cells.Item(1).Specific).Checked);
            Assert.Equal("R1", ((Gui.ComboBox)form.Items.Item("inrevcbx").Specific).Selected.Value);
            // The minimum order quantity 7 from R1's line shows in pldMiQTxt. It is parsed with
            // the invariant culture so the decimal separator does not matter.
            Assert.Equal(7, double.Parse(((Gui.EditText)form.Items.Item("pldMiQTxt").Specific).Value, System.Globalization.CultureInfo.InvariantCulture));
            Gui.DataTable whs = ((Gui.Grid)form.Items.Item("invWhsMtx").Specific).DataTable;
            Assert.Equal("01", whs.GetValue("U_WhsCode", 0).ToString());
            // The warehouse grid shows row 01 and keeps its U_MaxStock column visible.
            Assert.True(((Gui.Grid)form.Items.Item("invWhsMtx").Specific).Columns.Item("U_MaxStock").Visible);
        }

        [Fact]
        public void AFindAfterAnUpdateShowsTheFoundRecordsRevisions()
        {
            // The update holds back the matrix loads of the client's reload after it, and those only.
            Gui.Form form = Open("sbo_test_itemdetails_update_find", "BillOfMaterials");
            Add(form, "ITD-1", "one");
            Add(form, "ITD-2", "two");
            // Gives each stored record one default revision named 'R' plus its Code, so the two
            // records' revisions differ.
            Field("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Default\") "
                + "SELECT \"Code\", 1, 'R' || \"Code\", 'Y' FROM \"@DORBEFEN_OIDT\"");
            Find(form, "ITD-1");
            Run("set", form.UniqueID, "idtRmkTbx", "changed");
            // Updates ITD-1. The find of ITD-2 after it must show ITD-2's single revision, not
            // ITD-1's.
            Run("press", form.UniqueID, "1");
            Find(form, "ITD-2");
            Assert.Equal(1, ((Gui.Matrix)form.Items.Item("idtRevMtx").Specific).RowCount);
            Assert.Equal(Field("SELECT 'R' || \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = 'ITD-2'"),
                form.DataSources.DBDataSources.Item("@DORBEFEN_IDT1").GetValue("U_Code", 0).Trim());
        }

        [Fact]
        public void AnUpdatedRecordKeepsTheNewRemarks()
        {
            Gui.Form form = Open("sbo_test_itemdetails_upd");
            Add(form, "ITD-U", "old");
            Find(form, "ITD-U");
            Run("set", form.UniqueID, "idtRmkTbx", "new");
            // Updating after a find must store the new remarks in place of "old".
            Run("press", form.UniqueID, "1");
            Assert.Equal("new", Field("SELECT \"U_Remarks\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = 'ITD-U'"));
        }
    }
}
