/*
 * Three tests check item codes and quantities in the board's Data table after orders come in
 * through the add rows dialog, through row copy and delete, and from a minimal order
 * recommendation form. MakeBills creates the database and inserts bill headers and lines straight
 * into the tables, AddOrder saves a released order of 4 by bill code or by item code, and
 * OpenBoard opens the board with the first selector row ticked. Call drives SAPbouiCOM.UserActions
 * by reflection, and RightClickAndPick picks a context menu entry while a right click is handled.
 * Each expected semi-product quantity is the parent's quantity times 2.
 */
using System;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The semi-product sub-order explosion on the scheduling board (opened from the MOR selector): the add rows
    /// dialog (AddRowsEventHandler.7) adds an order built from its item's bill with an order for its semi-product,
    /// and the board's right-click copy and delete entries (MORScheduleResultsContextMenuEventHandler.2) copy an
    /// order with new semi-product orders and delete an order with its lower levels, and the order recommendation
    /// screen's scheduling board pick (OrderRecommendationEventHandler's OpenSchedulingBoard) opens the board with the
    /// rows' orders and their semi-product orders. The bill TOP-S (quantity 1)
    /// uses 2 of SEMI-S, which has a bill of its own, and 5 of RAW, which has none.
    /// </summary>
    public class SchedulingBoardSemiProductTests
    {
        [Fact]
        public void TheAddRowsDialogAddsAnOrderWithItsSemiProductsOrder()
        {
            MakeBills("sbo_test_scheduling_addrows");
            // An order with no bill gives the board a first row that must stay alone, with no
            // sub-order.
            AddOrder(null, "OTHER");
            Gui.Form board = OpenBoard();

            // Pressing AddRows opens the dialog, found as the last form of its type.
            Call(board, "Press", board.Items.Item("AddRows"), Gui.BoCellClickType.ct_Regular);
            Gui.Form dialog = ConnectionHolder.Application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_ADDMORROWS");
            Gui.DataTable input = dialog.DataSources.DataTables.Item("Data");
            // Row 0 of the dialog asks for 3 of TOP-S, revision code00, required 1 March 2027.
            input.SetValue("ItemCode", 0, "TOP-S");
            input.SetValue("Revision", 0, "code00");
            input.SetValue("Quantity", 0, 3);
            input.SetValue("ReqDate", 0, new DateTime(2027, 3, 1));
            // This AddRows is the dialog's own button, which puts the rows on the board.
            Call(dialog, "Press", dialog.Items.Item("AddRows"), Gui.BoCellClickType.ct_Regular);

            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            // TOP-S is appended after OTHER with its SEMI-S right after it; RAW, with no bill,
            // gets no row.
            Assert.Equal(new[] { "OTHER", "TOP-S", "SEMI-S" }, Enumerable.Range(0, rows.Rows.Count).Select(i => (string)rows.GetValue("ItemCode", i)).ToArray());
            Assert.Equal(3.0, (double)rows.GetValue("Quantity", 1));
            // 3 TOP-S times 2 SEMI-S each gives 6.
            Assert.Equal(6.0, (double)rows.GetValue("Quantity", 2));
        }

        [Fact]
        public void CopyingARowAddsTheCopyWithNewSemiProductOrdersAndDeletingItTakesThemAway()
        {
            MakeBills("sbo_test_scheduling_copy");
            // The order names only bill B-TOP; the board's TOP-S item code is expected to come
            // from that bill.
            AddOrder("B-TOP", null);
            Gui.Form board = OpenBoard();
            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            // No sub-order was saved for the order, so the board shows only it.
            Assert.Equal(1, rows.Rows.Count);

            // The menu UID joins the entry name, the board's unique ID and the row index with '|'.
            RightClickAndPick(board, 0, "DORBEFEN_CopyRow|" + board.UniqueID + "|0");

            Assert.Equal(new[] { "TOP-S", "TOP-S", "SEMI-S" }, Enumerable.Range(0, rows.Rows.Count).Select(i => (string)rows.GetValue("ItemCode", i)).ToArray());
            // The copy lands at row 1 and its new SEMI-S at row 2: 4 TOP-S times 2 gives 8.
            Assert.Equal(8.0, (double)rows.GetValue("Quantity", 2));

            // Deleting the copy at row 1 is expected to take its SEMI-S row too, leaving the
            // original alone.
            RightClickAndPick(board, 1, "DORBEFEN_DeleteRow|" + board.UniqueID + "|1");

            Assert.Equal(new[] { "TOP-S" }, Enumerable.Range(0, rows.Rows.Count).Select(i => (string)rows.GetValue("ItemCode", i)).ToArray());
        }

        [Fact]
        public void TheMrpScreensAllOrdersPickOpensTheBoardWithTheRowsOrdersAndTheirSemiProductOrders()
        {
            MakeBills("sbo_test_scheduling_mrp");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // A minimal form of type DORBEFEN_OrdRec with four user data sources, the OrdRecDT
            // table and the button combo yca, built without its form XML.
            string xml = "<Application><forms><action type=\"add\"><form uid=\"SEMIMRP\" FormType=\"DORBEFEN_OrdRec\" title=\"Order Recommendation\">" +
                "<datasources><userdatasources><action type=\"add\">" +
                string.Concat(new[] { "ManOrdSrs", "ConsPurDoc", "ConsInvReq", "ConsManOrd" }.Select(u => "<datasource uid=\"" + u + "\" type=\"9\" size=\"11\"/>")) +
                "</action></userdatasources><DataTables><DataTable Uid=\"OrdRecDT\"><Columns>" +
                "<Column Uid=\"0\" Type=\"2\"/><Column Uid=\"2\" Type=\"1\" MaxLength=\"1\"/><Column Uid=\"8\" Type=\"1\" MaxLength=\"1\"/>" +
                "<Column Uid=\"7\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"RevCodeCol\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"5\" Type=\"7\"/>" +
                "<Column Uid=\"3\" Type=\"4\"/><Column Uid=\"9\" Type=\"1\" MaxLength=\"8\"/>" +
                "</Columns></DataTable></DataTables></datasources><items><action type=\"add\">" +
                "<item uid=\"yca\" type=\"130\" left=\"6\" top=\"161\" width=\"180\" height=\"15\"><specific/></item>" +
                "</action></items></form></action></forms></Application>";
            application.LoadBatchActions(ref xml);
            Gui.Form screen = application.Forms.Item("SEMIMRP");
            screen.DataSources.UserDataSources.Item("ManOrdSrs").ValueEx = "1";
            Gui.DataTable data = screen.DataSources.DataTables.Item("OrdRecDT");
            // One row for 3 of TOP-S, revision code00, dated 1 March 2027.
            data.Rows.Add(1);
            data.SetValue("0", 0, 1);
            data.SetValue("2", 0, "Y");
            data.SetValue("8", 0, "W");
            data.SetValue("7", 0, "TOP-S");
            data.SetValue("RevCodeCol", 0, "code00");
            data.SetValue("5", 0, 3);
            data.SetValue("3", 0, "20270301");
            data.SetValue("9", 0, "01");
            // as the screen's initializer fills the combo
            ((Gui.ButtonCombo)screen.Items.Item("yca").Specific).ValidValues.Add("MOR", "All");

            // Choosing MOR is what opens the board.
            Call(screen, "Set", screen.Items.Item("yca"), "MOR");

            Gui.Form board = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            Assert.Equal(new[] { "TOP-S", "SEMI-S" }, Enumerable.Range(0, rows.Rows.Count).Select(i => (string)rows.GetValue("ItemCode", i)).ToArray());
            // The SEMI-S row follows TOP-S: 3 times 2 gives 6.
            Assert.Equal(6.0, (double)rows.GetValue("Quantity", 1));
        }

        private static void MakeBills(string database)
        {
            // These modules include the bill, routing and item tables that the other tests do not
            // make.
            FreshDatabase.Make(database, "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "BillOfMaterials", "Routings", "ItemDetails");
            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Both bills are for 1 piece, so line quantities are per TOP-S.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-TOP', 'B-TOP', 'TOP-S', 'code00', 1), ('B-SEMI', 'B-SEMI', 'SEMI-S', 'code00', 1)");
            // Only B-TOP has lines; B-SEMI gives SEMI-S a bill of its own and RAW has no bill at
            // all.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-TOP', 1, 'SEMI-S', 'code00', 2), ('B-TOP', 2, 'RAW', 'code00', 5)");
        }

        private static void AddOrder(string bomCode, string itemCode)
        {
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            // Only one of bill code and item code is set, the bill code first.
            if (bomCode != null)
                order.U_BOMCode = bomCode;
            else
                order.U_ItemCode = itemCode;
            order.U_Revision = "code00";
            // Quantity 4 is what makes the copy's semi-product order 8.
            order.U_Quantity = 4;
            order.U_Status = ManufacturingOrderStatus.Released;
            Assert.Equal(0, order.Add());
        }

        private static Gui.Form OpenBoard()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            criteria.DataSources.UserDataSources.Item("released").ValueEx = "Y";
            criteria.Items.Item("ok").Click();
            Gui.Form selector = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSS");
            selector.DataSources.DataTables.Item("morDT").SetValue("Close", 0, "Y");
            Call(selector, "Set", selector.Items.Item("11"), "SB");
            return application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
        }

        // The entries live while the menu is open: picked in the right click's before phase, after the add-on added them.
        private static void RightClickAndPick(Gui.Form board, int row, string menuUid)
        {
            // Bubble stays true so the right click goes on; the form check keeps other forms'
            // right clicks from picking the entry.
            Gui.RightClickEventHandler click = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == board.UniqueID) ConnectionHolder.Application.ActivateMenuItem(menuUid);
            };
            // The handler is removed in finally so it cannot fire on later right clicks, even when
            // the call throws.
            ConnectionHolder.Application.RightClickEvent += click;
            try
            {
                // Right-clicks grid item 9 in column ItemCode at the given row.
                Call(board, "RightClick", board.Items.Item("9"), "ItemCode", row);
            }
            finally
            {
                ConnectionHolder.Application.RightClickEvent -= click;
            }
        }

        private static void Call(Gui.Form form, string action, params object[] args)
        {
            // The form is put first among the arguments, as every UserActions call here expects.
            Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            actions.GetMethod(action, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form }.Concat(args).ToArray());
        }
    }
}
