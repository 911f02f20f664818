// The routing screen (menu DORBEFEN_13, form DORBEFEN_Routing): the add-row, delete-row and duplicate entries of the
// operations matrix's right-click menu (RoutingContextMenuEventHandler) insert a line before the clicked
// operation, remove the clicked operation, and open a new routing holding the found one's operations.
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

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// Three of the tests build the same routing through RightClickFirstOperation and differ only
    /// in the entry and the checks. The fourth drives the screen through ClientUser commands and
    /// checks what reaches the tables.
    /// </summary>
    public class RoutingRowContextMenuTests
    {
        [Fact]
        public void TheAddRowEntryInsertsAnOperationLineBeforeTheClickedOne()
        {
            // "add" completes the menu uid to DORBEFEN_Routing|rtgOprMtx|add. The check expects
            // three lines: a blank one at row 1, then CUT and DRL moved down to rows 2 and 3, so
            // the new line takes the clicked row's place.
            RightClickFirstOperation("sbo_test_routing_addrow", "add", operations =>
            {
                Assert.Equal(3, operations.RowCount);
                Assert.Equal("", Cell(operations, 1));
                Assert.Equal("CUT", Cell(operations, 2));
                Assert.Equal("DRL", Cell(operations, 3));
            });
        }

        [Fact]
        public void TheDeleteRowEntryRemovesTheClickedOperationLine()
        {
            // With "del" on row 1, CUT goes and DRL, the one line left, moves up to row 1.
            RightClickFirstOperation("sbo_test_routing_delrow", "del", operations =>
            {
                Assert.Equal(1, operations.RowCount);
                Assert.Equal("DRL", Cell(operations, 1));
            });
        }

        [Fact]
        public void TheDuplicateEntryOpensANewRoutingWithTheOperations()
        {
            // A null entry makes the right-click handler activate "_duplicate" instead of a matrix
            // entry. The form active afterwards must be in add mode, and the matrix handed to the
            // check must still list CUT then DRL.
            RightClickFirstOperation("sbo_test_routing_dup", null, operations =>
            {
                Gui.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
                Assert.Equal("CUT", Cell(operations, 1));
                Assert.Equal("DRL", Cell(operations, 2));
            });
        }

        /// <summary>A value typed in the resource grid of a found routing is kept when an operation line is deleted.</summary>
        [Fact]
        public void AResourceValueTypedBeforeAnOperationLineIsDeletedIsSaved()
        {
            // The inserts give operation Codes 1 and 2 (CUT, DRL) and resource Code 1 (M1), which
            // are the values the choose commands below pass.
            Company company = FreshDatabase.Make("sbo_test_routing_delrowrsc", "Routings", "Operations", "Resources");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'CUT', 'Cutting'), ('2', '2', 'DRL', 'Drilling');
                INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_RscType"") VALUES ('1', '1', 'M1', 'Machine one', 'M')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_13");
            user.Do("menu", "1282", form);
            user.Do("set", form, "rtgCodBox", "RTG1");
            // Each pass right-clicks the matrix, takes menu 1292 and picks into row `row` the
            // operation whose Code is the row number, so row 1 holds CUT and row 2 DRL.
            for (int row = 1; row <= 2; row++)
            {
                user.Do("rclick", form, "rtgOprMtx");
                user.Do("menu", "1292", form);
                user.Do("choose", form, "rtgOprMtx", "oprCodCol", row.ToString(), row.ToString());
            }
            user.Do("press", form, "1");
            // After the save the routing is found again under RTG1, so the delete below works on a
            // stored routing, as the summary describes.
            user.Do("menu", "1281", form);
            user.Do("set", form, "rtgCodBox", "RTG1");
            user.Do("press", form, "1");
            user.Do("press", form, "rtgRscTab");
            // The operation combo is set to "2" before choosing into grid row 0; grid rows count
            // from 0 and matrix rows from 1. Resource M1 and queue time 7 are typed for the shown
            // operation before any delete.
            user.Do("set", form, "rtgOprCbx", "2");
            user.Do("choose", form, "rtgRscGrd", "U_RscCode", "0", "1");
            user.Do("cell", form, "rtgRscGrd", "U_QueueTime", "0", "7");
            // Row 1 holds CUT. Deleting it and saving must leave DRL alone in @DORBEFEN_RTG1,
            // while the typed M1 line with queue time 7 must still reach @DORBEFEN_RTG3.
            user.Do("rclick", form, "rtgOprMtx", "oprCodCol", "1");
            user.Do("menu", "DORBEFEN_Routing|rtgOprMtx|del", form);
            user.Do("press", form, "1");

            Assert.Equal("DRL", ClientUser.Rows(company, @"SELECT ""U_OprCode"" FROM ""@DORBEFEN_RTG1"""));
            // Rows joins the selected columns with a space, and the CAST drops any decimal part,
            // so the expected text is "M1 7".
            Assert.Equal("M1 7", ClientUser.Rows(company, @"SELECT ""U_RscCode"", CAST(""U_QueueTime"" AS INT) FROM ""@DORBEFEN_RTG3"""));
            user.Form("DORBEFEN_Routing").Close();
            company.Disconnect();
        }

        /// <summary>
        /// Reads the operation code of a 1-based matrix row. Trim lets padded cell values compare
        /// equal to plain codes such as "CUT".
        /// </summary>
        private static string Cell(Gui.Matrix matrix, int row)
        {
            return ((Gui.EditText)matrix.Columns.Item("oprCodCol").Cells.Item(row).Specific).Value.Trim();
        }

        // A routing with the operations CUT and DRL, added and found again; the entry is clicked on the first one.
        private static void RightClickFirstOperation(string database, string entry, System.Action<Gui.Matrix> check)
        {
            // The raw recordset insert puts CUT and DRL into the operation table before any form
            // exists.
            Company company = FreshDatabase.Make(database, "Routings", "Operations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'CUT', 'Cutting'), ('2', '2', 'DRL', 'Drilling')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // The add-on is given this application object through ConnectionHolder before the UI
            // assembly is loaded and its events are registered.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // Opens the routing screen through its menu id DORBEFEN_13.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_13").LoadForm();
            try
            {
                var messages = new List<string>();
                // Only error-type status bar texts are kept. Joined with " | ", they must come to
                // the empty string, and if they don't, the joined text shows what went wrong.
                application.StatusBarEvent += (text, type) => { if (type == Gui.BoStatusBarMessageType.smt_Error) messages.Add(text); };
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-M";
                ((Gui.EditText)form.Items.Item("rtgNamBox").Specific).Value = "Cut and drill";
                var operations = (Gui.Matrix)form.Items.Item("rtgOprMtx").Specific;
                string[] codes = { "CUT", "DRL" };
                // One row is appended per pass and then filled, so row 1 gets sequence 10 and CUT,
                // and row 2 gets sequence 20 and DRL.
                for (int row = 1; row <= 2; row++)
                {
                    operations.AddRow(1, -1);
                    ((Gui.EditText)operations.Columns.Item("oprSeqCol").Cells.Item(row).Specific).Value = (row * 10).ToString();
                    ((Gui.EditText)operations.Columns.Item("oprCodCol").Cells.Item(row).Specific).Value = codes[row - 1];
                }
                // The first menu plus OK stores RTG-M; the second menu, the code and OK load it
                // again, so the right-click works on a found routing.
                form.Items.Item("1").Click();
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-M";
                form.Items.Item("1").Click();

                // The entry is clicked while the menu is shown: after the before event, before the after event.
                bool clicked = false;
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    // bubble stays true so the right-click goes on. Only the first before-action
                    // click on this form fires an entry, and the clicked flag stops a second one.
                    if (!info.BeforeAction || clicked || info.FormUID != form.UniqueID) return;
                    clicked = true;
                    application.ActivateMenuItem(entry == null ? "_duplicate" : "DORBEFEN_Routing|rtgOprMtx|" + entry);
                };
                // The right-click is sent through the non-public static Commands.Run, with the
                // same command words ClientUser.Do takes: rclick, the form, matrix rtgOprMtx,
                // column oprCodCol, row 1.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "rtgOprMtx", "oprCodCol", "1" } });

                // Without this check, a handler that never fired would leave the checks below
                // running on an untouched matrix.
                Assert.True(clicked);
                Assert.Equal("", string.Join(" | ", messages));
                check(operations);
            }
            finally
            {
                // The finally block closes the form and disconnects even when an assertion throws.
                form.Close();
                company.Disconnect();
            }
        }
    }
}
