// The client's stock transfer screen (form type 940): on load its handler adds the copy-to button
// (goods receipt PO or goods return) beside the client's button and the manufacturing order pickers on the
// lines; an order picked by its DocEntry fills the line's order number too.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class StockTransferCopyToTests
    {
        private const string StockTransferXml =
            "<Application><forms><action type=\"add\"><form uid=\"{0}\" FormType=\"940\" ObjectType=\"67\" title=\"Inventory Transfer\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OWTR\"/><datasource tablename=\"WTR1\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"3\" type=\"16\"/><item uid=\"1250000074\" type=\"4\" left=\"400\" top=\"500\" width=\"100\"/>" +
            "<item uid=\"23\" type=\"127\"><specific><columns><action type=\"add\">" +
            "<column uid=\"1\" type=\"16\"/><column uid=\"U_DocEntry\" type=\"16\"/><column uid=\"U_DocNum\" type=\"16\"/><column uid=\"U_Revision\" type=\"16\"/><column uid=\"U_RevisionName\" type=\"16\"/><column uid=\"U_ItemType\" type=\"16\"/><column uid=\"U_LineNum\" type=\"16\"/>" +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        private static Gui.Form Open(string uid, List<string> messages)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            string xml = string.Format(StockTransferXml, uid);
            application.LoadBatchActions(ref xml);
            return application.Forms.Item(uid);
        }

        [Fact]
        public void LoadAddsCopyToButtonAndOrderPickers()
        {
            FreshDatabase.Make("sbo_test_clientscreens_stx");
            var messages = new List<string>();
            Gui.Form form = Open("SAPSTX", messages);

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Gui.Item copyTo = form.Items.Item("btnCopyTo");
            Assert.True(copyTo.Visible);
            Assert.Equal(500, copyTo.Top);
            Assert.Equal(400 - 125, copyTo.Left);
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
            Gui.Form form = Open("SAPSTM", messages);
            var matrix = (Gui.Matrix)form.Items.Item("23").Specific;
            matrix.AddRow();

            // The user picks order 5 in the first line's order column ("choose SAPSTM 23 U_DocEntry 1 5").
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { ConnectionHolder.Application, "choose", new List<string> { "SAPSTM", "23", "U_DocEntry", "1", "5" } });

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal("1005", ((Gui.EditText)matrix.Columns.Item("U_DocNum").Cells.Item(1).Specific).Value);
        }
    }
}
