// The manufacturing order screen's data selectors opened by its choose-from-list handler (.3.3; the sales order and
// machine and parent lists are in the form XML): the sales order list (CFL_15) offers the open sales order lines of
// the order's item and the line picked goes onto the order (.34 LoadSalesOrdersToMor); the machine list (RscMflC) of a
// task's resource line offers the operation's active machines and the one picked is the line's machine; the order picked in
// the parent list (ParentMorCfl, on a new order) is its parent. The picks reach the handler's OnDataSelectionAfter.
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Each test opens the order screen on its own database, runs one choose-from-list selector
    /// with ChooseAndPick, and checks the value the pick wrote into the order's data sources or
    /// data tables.
    /// </summary>
    public class ManufacturingOrderSalesOrderPickTests
    {
        /// <summary>The order's screen with order 1 found, or (find false) a new order of its item.</summary>
        static Gui.Form OpenOrder(string database, string sql, out Gui.Application application, bool find = true)
        {
            // Order 1, item BREAD, is always inserted; the caller's SQL is appended after it in
            // the same DoQuery.
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "OADP" }, "ManufacturingOrder", "Resources", "ManufacturingRelations");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'BREAD', 10, 'RL'); " + sql);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            // A new order is not searched for; only the header's item code is set to BREAD, and
            // the form stays in the state it was dispatched in.
            if (!find)
            {
                form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").SetValue("U_ItemCode", 0, "BREAD");
                return form;
            }
            // Menu 1281, then docEntry set to 1 and item 1 clicked, loads the saved order 1.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            return form;
        }

        /// <summary>
        /// Calls the non-public static SAPbouiCOM.Commands.Run by reflection with a verb and its
        /// arguments, the same entry used for press, rclick, menu and choose.
        /// </summary>
        static void Run(Gui.Application application, string verb, params string[] args) =>
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, args.ToList() });

        /// <summary>Chooses in the list of the cell, then picks the selector's row (of the rows it must list).</summary>
        static void ChooseAndPick(Gui.Application application, Gui.Form form, string item, string column, string row, int rows, string pick)
        {
            // Opens the list of the cell given by item, column and row; the trailing x is passed
            // to choose as it stands.
            Run(application, "choose", form.UniqueID, item, column, row, "x");
            // The selector is taken to be whatever form is active right after the choose.
            Gui.Form selector = application.Forms.ActiveForm;
            // The row count is asserted before picking, so a wrong filter fails here rather than
            // through a wrong pick.
            Assert.Equal(rows, ((Gui.Grid)selector.Items.Item("grid").Specific).Rows.Count);
            Run(application, "press", selector.UniqueID, "grid", pick);
            // The row is pressed first and then selectBtn, which carries the pick back to the
            // order.
            Run(application, "press", selector.UniqueID, "selectBtn");
        }

        [Fact]
        public void TheSalesOrderLinePickedInTheSelectorGoesOntoTheOrder()
        {
            Gui.Form form = OpenOrder("sbo_test_manufacturingorder_so",
                "INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"DocStatus\") VALUES (7, 70, 'O'); " +
                "INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"VisOrder\", \"ItemCode\", \"Dscription\", \"Quantity\", \"InvQty\", \"WhsCode\", \"LineStatus\") VALUES " +
                "(7, 0, 0, 'CAKE', 'Cake', 1, 1, '01', 'O'), (7, 1, 1, 'BREAD', 'Bread', 3, 3, '01', 'O'), (7, 2, 2, 'BREAD', 'Bread', 4, 4, '01', 'O')", out Gui.Application application);
            Run(application, "press", form.UniqueID, "tab_5");
            Run(application, "rclick", form.UniqueID, "SalesOrd");
            // The sales order tab is opened and SalesOrd right-clicked before menu 1292 is run, so
            // the matrix is ready to choose in.
            Run(application, "menu", "1292");

            ChooseAndPick(application, form, "SalesOrd", "docCol", "1", 2, "1");

            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR6");
            // Values are trimmed and stripped of .000000, so a stored quantity of 4.000000
            // compares as 4.
            Assert.Equal("7 70 2 BREAD 4", string.Join(" ", new[] { "U_DocEntry", "U_DocNo", "U_LineNo", "U_ItemCode", "U_Quantity" }
                .Select(f => lines.GetValue(f, 0).Trim().Replace(".000000", ""))));
            // Adding the sales order line leaves the order in update mode, unsaved.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            form.Close();
        }

        [Fact]
        public void TheMachinePickedForATaskIsItsResourceLinesMachine()
        {
            // PRESS and LATHE are active machines, OLD is an inactive machine and FIT is type T.
            // The CUT operation has resource lines for all four, with FIT as the fourth line.
            Gui.Form form = OpenOrder("sbo_test_manufacturingorder_mach",
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscType\", \"U_Activity\") VALUES " +
                "('PRESS', 'PRESS', 'PRESS', 'M', 'A'), ('LATHE', 'LATHE', 'LATHE', 'M', 'A'), ('OLD', 'OLD', 'OLD', 'M', 'I'), ('FIT', 'FIT', 'FIT', 'T', 'A'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_Status\") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 10, 'NS'); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RscType\", \"U_Active\") VALUES " +
                "(1, 1, 1, 'RTG', 1, 'CUT', 'PRESS', 'M', 'Y'), (1, 2, 2, 'RTG', 1, 'CUT', 'OLD', 'M', 'Y'), (1, 3, 3, 'RTG', 1, 'CUT', 'LATHE', 'M', 'Y'), (1, 4, 4, 'RTG', 1, 'CUT', 'FIT', 'T', 'Y')",
                out Gui.Application application);
            Run(application, "press", form.UniqueID, "tab_6");
            Run(application, "press", form.UniqueID, "Operation", "1");

            // The list is opened on row 3, the FIT line, and offers 2 rows: PRESS and LATHE,
            // without the inactive OLD or FIT itself. Picking row 1 chooses LATHE.
            ChooseAndPick(application, form, "OprRscGrd", "U_MachineCode", "3", 2, "1");

            // The machine is written into row 3 of the grid's data table, the row the list was
            // opened from.
            Assert.Equal("LATHE", form.DataSources.DataTables.Item("OprRscGrdDT").GetValue("U_MachineCode", 3));
            form.Close();
        }

        [Fact]
        public void TheOrderPickedInTheParentListIsTheOrdersParent()
        {
            // Orders 2 and 3 each have a BREAD component line. The screen holds a new, unsaved
            // order for BREAD.
            Gui.Form form = OpenOrder("sbo_test_manufacturingorder_par",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (2, 20, 'SANDWICH', 5, 'RL'), (3, 30, 'TOAST', 5, 'RL'); " +
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\") VALUES (2, 1, 1, 'BREAD'), (3, 1, 1, 'BREAD')", out Gui.Application application, false);
            // parMor is a header field, so no column or row is given; the selector has to list 2
            // orders.
            ChooseAndPick(application, form, "parMor", "", "", 2, "1");

            var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            // Picking row 1 sets both parent fields to order 3, DocEntry 3 and DocNum 30.
            Assert.Equal("3 30", header.GetValue("U_ParentMorDocEntry", 0).Trim() + " " + header.GetValue("U_ParentMorDocNum", 0).Trim());
            form.Close();
        }
    }
}
