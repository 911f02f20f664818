// The client's stock transfer screen (form type 940, opened from the client's menu): on load its handler adds the copy-to button
// (goods receipt PO or goods return) beside the client's button and the manufacturing order pickers on the
// lines; an order picked by its DocEntry fills the line's order number too.
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class StockTransferCopyToTests
    {
        /// <summary>The client's inventory transfer screen, opened from its menu entry.</summary>
        private static Gui.Form Open(List<string> messages, out ClientUser user)
        {
            user = new ClientUser();
            user.Application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            user.Do("menu", "3080");
            return user.Form("940");
        }

        [Fact]
        public void LoadAddsCopyToButtonAndOrderPickers()
        {
            FreshDatabase.Make("sbo_test_clientscreens_stx");
            var messages = new List<string>();
            Gui.Form form = Open(messages, out ClientUser user);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Gui.Item copyTo = form.Items.Item("btnCopyTo");
            Assert.True(copyTo.Visible);
            Gui.Item serials = form.Items.Item("1250000074");
            Assert.Equal(serials.Top, copyTo.Top);
            Assert.Equal(serials.Left - 125, copyTo.Left);
            var combo = (Gui.ButtonCombo)copyTo.Specific;
            Assert.Equal(2, combo.ValidValues.Count);
            Assert.Equal("ToGoodsReceiptPO", combo.ValidValues.Item(0).Value);
            Assert.Equal("ToGoodsReturn", combo.ValidValues.Item(1).Value);
            var matrix = (Gui.Matrix)form.Items.Item("23").Specific;
            Assert.Equal("MOR", matrix.Columns.Item("U_DocEntry").ChooseFromListUID);
            Assert.Equal("MORNum", matrix.Columns.Item("U_DocNum").ChooseFromListUID);
        }

        [Fact]
        public void PickedOrderFillsTheLinesOrderNumber()
        {
            FreshDatabase.Make("sbo_test_clientscreens_stm", "ManufacturingOrder");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_clientscreens_stm"))
            {
                db.Open();
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"") VALUES (5, 1005)", db))
                    insert.ExecuteNonQuery();
            }
            var messages = new List<string>();
            Gui.Form form = Open(messages, out ClientUser user);
            var matrix = (Gui.Matrix)form.Items.Item("23").Specific;
            user.Do("rclick", form.UniqueID, "23");
            user.Do("menu", "1292");

            // The user picks order 5 in the first line's order column.
            user.Do("choose", form.UniqueID, "23", "U_DocEntry", "1", "5");

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal("1005", ((Gui.EditText)matrix.Columns.Item("U_DocNum").Cells.Item(1).Specific).Value);
        }
    }
}
