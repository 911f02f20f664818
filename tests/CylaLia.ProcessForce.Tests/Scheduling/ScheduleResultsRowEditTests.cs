/*
 * Each fact seeds a fresh database, adds released orders through the document API and opens the
 * board through OpenBoard, which goes from the criteria screen to the selector and on to the board
 * as a user would. A suborder is linked by carrying its parent's DocEntry in U_ParentMorDocEntry.
 * Edits are driven through the non-public UserActions and Choosing helpers of the SAPbouiCOM
 * assembly. Results are checked in the board's 'Data' table or in the ScheduleResults held by the
 * board's model. OpenBoard ticks the first n selector rows, so the count each fact passes matches
 * the number of orders it added.
 */
using System;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The scheduling board's row edits (MORScheduleResultsEventHandler.OnValidateAfter and .ModelUpdates), on orders opened from the
    /// MOR selector: with the semi-product quantities locked (the board's default), a scheduled date typed for an
    /// order moves its suborder's too and a quantity typed scales its suborder's; a row's routing list offers only the routings of the order's bill.
    /// </summary>
    public class ScheduleResultsRowEditTests
    {
        [Fact]
        public void AScheduledDateTypedForAnOrderMovesItsSuborder()
        {
            FreshDatabase.Make("sbo_test_scheduling_schdate", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings");
            // Parent 0 makes TOP-1 a top order, and its DocEntry links SEMI-1 to it as its
            // suborder.
            int parent = AddOrder("TOP-1", 0);
            AddOrder("SEMI-1", parent);
            Gui.Form board = OpenBoard(2);
            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            Assert.Equal("TOP-1", rows.GetValue("ItemCode", 0));
            // The suborder must not already carry the date typed below, or the final check would
            // pass without the edit.
            Assert.NotEqual((object)new DateTime(2027, 1, 15), rows.GetValue("SchDate", 1));

            // The date is typed as yyyyMMdd text into the SchDate cell of grid '9', row 0, which
            // holds the top order.
            Call(board, "SetCell", board.Items.Item("9"), "SchDate", 0, "20270115");

            Assert.Equal("SEMI-1", rows.GetValue("ItemCode", 1));
            // Only the date part is compared, so a time carried by the moved value does not
            // matter.
            Assert.Equal(new DateTime(2027, 1, 15), ((DateTime)rows.GetValue("SchDate", 1)).Date);
        }

        [Fact]
        public void AQuantityTypedForAnOrderScalesItsSuborder()
        {
            FreshDatabase.Make("sbo_test_scheduling_qty", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "ItemDetails");
            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Both configuration flags are written as 'N' through a DI recordset before any order
            // is added or the board opened.
            rs.DoQuery("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_MrpInSemiCr\" = 'N', \"U_SumSemiFG\" = 'N'");
            int parent = AddOrder("TOP-2", 0);
            AddOrder("SEMI-2", parent);
            Gui.Form board = OpenBoard(2);

            // Both orders are added with quantity 2, so typing 6 for the top order triples it, and
            // the suborder's 2 must become 6 as well.
            Call(board, "SetCell", board.Items.Item("9"), "Quantity", 0, "6");

            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            Assert.Equal("SEMI-2", rows.GetValue("ItemCode", 1));
            Assert.Equal(6.0, (double)rows.GetValue("Quantity", 1));
        }

        [Fact]
        public void ARowsRoutingListOffersOnlyTheRoutingsOfItsBill()
        {
            FreshDatabase.Make("sbo_test_scheduling_rtg", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "BillOfMaterials", "Routings");
            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Two routings exist, but bill B1 for item RTG-1 at revision code00 lists only R2 on
            // its line, so R2 is the only routing the order should accept.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_ORTG\" (\"Code\", \"Name\", \"U_RtgCode\") VALUES ('R1', 'R1', 'R1'), ('R2', 'R2', 'R2')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'RTG-1', 'code00')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\") VALUES ('B1', 1, 'R2')");
            // The order matches bill B1 because AddOrder gives every order revision code00.
            AddOrder("RTG-1", 0);
            Gui.Form board = OpenBoard(1);
            // Choosing.Choose is non-public, so it is fetched once by reflection and reused for
            // both picks.
            Type choosing = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.Choosing", true);
            MethodInfo choose = choosing.GetMethod("Choose", BindingFlags.NonPublic | BindingFlags.Static);

            // R1 is not on the bill, so picking it must leave the order's routing in the model
            // unchanged.
            choose.Invoke(null, new object[] { board, board.Items.Item("9"), "Routing", 0, "R1" });
            object model = FormDataHolder.GetResource(board.UniqueID, "Model");
            var results = (ScheduleResults)model.GetType().GetProperty("Results", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(model);
            Assert.NotEqual("R1", results.Results[0].U_RtgCode);

            // R2 is on the bill, so it is taken and must show both in the model and in the grid's
            // Routing cell.
            choose.Invoke(null, new object[] { board, board.Items.Item("9"), "Routing", 0, "R2" });
            Assert.Equal("R2", results.Results[0].U_RtgCode);
            Assert.Equal("R2", board.DataSources.DataTables.Item("Data").GetValue("Routing", 0));
        }

        /// <summary>A row picked in the board's Add Rows dialog without a required date adds no order.</summary>
        [Fact]
        public void ARowWithoutARequiredDateIsNotAddedToTheBoard()
        {
            FreshDatabase.Make("sbo_test_scheduling_addrows", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "BillOfMaterials", "ItemDetails");
            var rs = (SAPbobsCOM.Recordset)ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Bill B1 exists for item ADD-1, so choosing it in the dialog fills the item code, but
            // no required date is ever given.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'ADD-1', 'code00')");
            AddOrder("TOP-3", 0);
            Gui.Form board = OpenBoard(1);
            // Pressing AddRows on the board opens the dialog, which is found next as the newest
            // form of its type.
            Call(board, "Press", board.Items.Item("AddRows"), Gui.BoCellClickType.ct_Regular);
            Gui.Form dialog = ConnectionHolder.Application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_ADDMORROWS");
            Type choosing = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.Choosing", true);
            // Choosing the bill key B1 in the ItemCode cell must resolve to the bill's item,
            // ADD-1.
            choosing.GetMethod("Choose", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { dialog, dialog.Items.Item("AddRowGrd"), "ItemCode", 0, "B1" });
            Assert.Equal("ADD-1", dialog.DataSources.DataTables.Item("Data").GetValue("ItemCode", 0));

            Call(dialog, "Press", dialog.Items.Item("AddRows"), Gui.BoCellClickType.ct_Regular);

            // The board still holds only its one order, because the picked row had no required
            // date and was refused.
            Assert.Equal(1, board.DataSources.DataTables.Item("Data").Rows.Count);
        }

        /// <summary>A click on the board's Create column title unticks every row (the first click clears them).</summary>
        [Fact]
        public void TheCreateColumnTitleUnticksEveryRow()
        {
            FreshDatabase.Make("sbo_test_scheduling_create", "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings");
            AddOrder("ALL-1", 0);
            AddOrder("ALL-2", 0);
            Gui.Form board = OpenBoard(2);
            Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
            // Both rows start ticked in Create, so the click on the title has something to clear.
            Assert.Equal("Y Y", rows.GetValue("Create", 0) + " " + rows.GetValue("Create", 1));

            // An item-pressed event is raised on grid '9' at the column 'Create' with row -1,
            // which is the column title rather than a cell.
            Call(board, "Raise", Gui.BoEventTypes.et_ITEM_PRESSED, false, "9", "Create", -1, false, true, null);

            Assert.Equal("N N", rows.GetValue("Create", 0) + " " + rows.GetValue("Create", 1));
        }

        /// <summary>
        /// Adds a released order of quantity 2 at revision code00 and returns its DocEntry. The
        /// parent value is written to U_ParentMorDocEntry, with 0 for a top order, and Add must
        /// return 0 or the test fails here.
        /// </summary>
        private static int AddOrder(string itemCode, int parent)
        {
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = itemCode;
            order.U_Revision = "code00";
            order.U_Quantity = 2;
            order.U_Status = ManufacturingOrderStatus.Released;
            order.U_ParentMorDocEntry = parent;
            Assert.Equal(0, order.Add());
            return order.DocEntry;
        }

        /// <summary>
        /// Connects to the UI, loads the UI assembly and registers its events, then ticks released
        /// in the criteria and presses OK. It ticks Close on the first selector rows, as many as
        /// the orders argument gives, and sets item '11' to 'SB' to open the board, returning the
        /// newest board form. The orders argument must not exceed the number of rows the selector
        /// lists.
        /// </summary>
        private static Gui.Form OpenBoard(int orders)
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
            for (int i = 0; i < orders; i++)
                selector.DataSources.DataTables.Item("morDT").SetValue("Close", i, "Y");
            Call(selector, "Set", selector.Items.Item("11"), "SB");
            return application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
        }

        /// <summary>
        /// Same reflection helper as in the split test: calls a non-public static UserActions
        /// method by name, with the form put in front of the given arguments.
        /// </summary>
        private static void Call(Gui.Form form, string action, params object[] args)
        {
            Type actions = typeof(Gui.SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            actions.GetMethod(action, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form }.Concat(args).ToArray());
        }
    }
}
