// The manufacturing order screen (form type DORBEFEN_ManufacOrd, its form XML) on a fresh database with the
// order's tables: opened from its menu entry (DORBEFEN_6) behind the licence check, as it opens once the licence
// is granted; an order typed into its boxes (item, quantity, warehouse, required date, bill of materials) with a line
// (added through the lines' right-click entry, its item and quantity typed) and added there (its click handler saves
// the grids into the order first) is found again in find mode. An item picked on a line gives the line what it gives a
// bill's line; a line's revision is one of its item's, until the order is released. The attachments' delete button leaves a new order to be added.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Each test makes its own database. The first drives the client through the Commands.Run entry
    /// and reads the result back with Npgsql, while the others act and read through ClientUser.
    /// </summary>
    public class ManufacturingOrderScreenTests
    {
        /// <summary>
        /// Used only by the first test, both to build the database and in its Npgsql connection
        /// string.
        /// </summary>
        const string Database = "sbo_test_mo_screen";

        [Fact]
        public void ANewOrderGetsTheDefaultSeriesAndItsNextNumberIsAddedThroughTheScreenAndFoundAgain()
        {
            FreshDatabase.Make(Database, "ManufacturingOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            var series = (Gui.ComboBox)form.Items.Item("Series").Specific;
            // A new order starts on the first valid value of the Series combo, with DocNum 1 and
            // Resch set to N.
            Assert.True(series.ValidValues.Count > 0);
            Assert.Equal(series.ValidValues.Item(0).Value, header.GetValue("Series", 0).Trim());
            Assert.Equal("1", header.GetValue("DocNum", 0).Trim());
            Assert.Equal("N", form.DataSources.UserDataSources.Item("Resch").Value);

            // Each entry is "box value" split at its one space: box 11 gets the item, then
            // quantity, warehouse, required date and bill code follow.
            foreach (var box in new[] { "11 MO-BREAD", "Quantity 12", "whs 01", "reqDate 20270115", "bomCode 7" })
                ((Gui.EditText)form.Items.Item(box.Split(' ')[0]).Specific).Value = box.Split(' ')[1];
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Actions are split on '|'. A menu action keeps everything after "menu|" as one
            // argument, so "menu|DORBEFEN_ManufacOrd|Items|add" passes
            // "DORBEFEN_ManufacOrd|Items|add". Other verbs get the form's UniqueID inserted after
            // the verb: "cell|Items|col_1|1|FLOUR" becomes cell with the id, Items, col_1, 1 and
            // FLOUR.
            foreach (var action in new[] { "rclick|Items", "menu|DORBEFEN_ManufacOrd|Items|add", "cell|Items|col_1|1|FLOUR", "cell|Items|Qty|1|2" })
            {
                var words = new List<string>(action.Split('|'));
                // Substring(5) skips the five characters of "menu|".
                if (words[0] == "menu") words = new List<string> { "menu", action.Substring(5) };
                else words.Insert(1, form.UniqueID);
                run.Invoke(null, new object[] { api.GetApplication(), words[0], words.GetRange(1, words.Count - 1) });
            }
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                // concat_ws joins with single spaces, and the float8 cast prints the quantity as
                // 12. ExecuteScalar reads the first row, which is the only order in the fresh
                // database.
                using (var read = new NpgsqlCommand(@"SELECT concat_ws(' ', ""DocNum"", ""U_ItemCode"", ""U_Quantity""::float8, ""U_Warehouse"", ""U_RequiredDate""::date, ""U_BOMCode"") FROM ""@DORBEFEN_OMOR""", db))
                    Assert.Equal("1 MO-BREAD 12 01 2027-01-15 7", read.ExecuteScalar());
                // The line typed through the cell actions is stored in @DORBEFEN_MOR3 along with
                // the header.
                using (var read = new NpgsqlCommand(@"SELECT concat_ws(' ', ""U_ItemCode"", ""U_Quantity""::float8) FROM ""@DORBEFEN_MOR3""", db))
                    Assert.Equal("FLOUR 2", read.ExecuteScalar());
            }

            // Menu 1281 must put the form in find mode before docEntry 1 is entered; the click
            // then loads the order and leaves OK mode.
            api.GetApplication().ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("MO-BREAD", header.GetValue("U_ItemCode", 0).Trim());
            Assert.Equal("01", ((Gui.EditText)form.Items.Item("whs").Specific).Value.Trim());
        }

        const string ItemRows = @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""DfltWH"", ""IssueMthd"") VALUES ('FG1', 'Cake', '01', 'M'), ('RM1', 'Flour', '02', 'B'), ('RM2', 'Sugar', '01', 'B');
            INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('FG1', 'FG1', 'FG1'), ('RM1', 'RM1', 'RM1'), ('RM2', 'RM2', 'RM2');
            INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Description"", ""U_Default"") VALUES ('FG1', 1, 'code00', 'A', 'Y'), ('RM1', 1, 'code00', 'A', 'Y'), ('RM1', 2, 'code01', 'B', 'N'), ('RM2', 1, 'code00', 'A', 'Y')";

        /// <summary>
        /// On each of the three matrices, a right-click and menu 1292 give a row, and RM1 is chosen
        /// in its col_1. The expected row is RM1's name Flour, its default revision code00, its
        /// DfltWH 02 and its IssueMthd B.
        /// </summary>
        [Fact]
        public void AnItemPickedOnALineGivesTheLineItsNameDefaultRevisionWarehouseAndIssueType()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_mo_screen_linepick", "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "Resources");
            try
            {
                ClientUser.Rows(company, ItemRows);
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_6");
                user.Do("choose", form, "11", "FG1");
                foreach (string matrix in new[] { "Items", "CoProducts", "Scraps" })
                {
                    user.Do("rclick", form, matrix);
                    user.Do("menu", "1292");
                    user.Do("choose", form, matrix, "col_1", "1", "RM1");
                }
                user.Do("press", form, "1");

                // Each of the three line tables must hold exactly that one row, its columns joined
                // by spaces.
                foreach (string table in new[] { "MOR3", "MOR1", "MOR4" })
                    Assert.Equal("RM1 Flour code00 02 B", ClientUser.Rows(company, @"SELECT ""U_ItemCode"", ""U_Description"", ""U_Revision"", ""U_WhsCode"", ""U_IssueType"" FROM ""@DORBEFEN_" + table + @""""));
            }
            finally
            {
                // Runs even when an assertion fails, so the company connection is always released.
                company.Disconnect();
            }
        }

        /// <summary>
        /// With no attachment added, pressing tab_88 and AttDelBtn must leave the form in add mode,
        /// and button 1 then still stores MO-BREAD with quantity 12.
        /// </summary>
        [Fact]
        public void ANewOrderIsStillAddedAfterTheAttachmentsDeleteButtonIsPressed()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_mo_screen_attdel", "ManufacturingOrder");
            try
            {
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_6");
                user.Do("set", form, "11", "MO-BREAD");
                user.Do("set", form, "Quantity", "12");
                user.Do("press", form, "tab_88");
                user.Do("press", form, "AttDelBtn");
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, user.Application.Forms.Item(form).Mode);
                user.Do("press", form, "1");

                Assert.Equal("MO-BREAD 12", ClientUser.Rows(company, @"SELECT ""U_ItemCode"", CAST(""U_Quantity"" AS INT) FROM ""@DORBEFEN_OMOR"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ALineFromTheBillOfAFoundOrderIsGivenAnotherRevisionOfItsItem()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_mo_screen_linerev", "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "Resources");
            try
            {
                ClientUser.Rows(company, ItemRows + @";
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', '1', 'FG1', 'code00', 1);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', 1, 'RM1', 'code00', 2), ('1', 2, 'RM2', 'code00', 1)");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_6");
                user.Do("choose", form, "11", "FG1");
                user.Do("press", form, "1");
                user.Do("menu", "1281");
                user.Do("set", form, "docEntry", "1");
                user.Do("press", form, "1");
                // Both lines are given code01 in col_10. Only RM1 has that revision, so RM1 keeps
                // code01 and RM2 stays at code00, as the final query shows.
                user.Do("cell", form, "Items", "col_10", "1", "code01");
                user.Do("cell", form, "Items", "col_10", "2", "code01");
                user.Do("press", form, "1");

                Assert.Equal("RM1 code01 | RM2 code00", ClientUser.Rows(company, @"SELECT ""U_ItemCode"", ""U_Revision"" FROM ""@DORBEFEN_MOR3"" ORDER BY ""U_ItemCode"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
