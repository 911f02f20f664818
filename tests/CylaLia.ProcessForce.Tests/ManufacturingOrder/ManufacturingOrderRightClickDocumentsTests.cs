// The manufacturing order screen's right-click entries that its menu handler carries out after the click
// (ManufacturingOrderContextMenuEventHandler .27 with .11, .14): the time recording of an operation's planned
// times, the pick order for production of the order's manually issued components and the pick receipt from
// production of its product; the add row entry of the resource properties grid (the order's @DORBEFEN_MOR17 lines);
// and the operation binding screen opened with the order's operations.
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
    /// Each test opens order 1 on the manufacturing order screen, on a database of its own. It
    /// right-clicks one place on the screen, picks one menu entry during that click, and checks the
    /// documents, lines or form that result.
    /// </summary>
    public class ManufacturingOrderRightClickDocumentsTests
    {
        /// <summary>
        /// Builds the database with user fields for OITB and the module tables the entries touch,
        /// and runs the given SQL in order. It then connects the UI, registers the events and opens
        /// order 1. Callers get back the application for later clicks and, when they need it, a
        /// recordset on the same company for reading what was written.
        /// </summary>
        static Gui.Form OpenOrder(string database, string[] sql, out Gui.Application application, out Recordset rs)
        {
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "OITB" }, "ManufacturingOrder", "ItemDetails", "Configuration",
                "ManufacturingRelations", "Operations", "Resources", "OperationTimeRecordings", "PickOrder", "PickReceipt", "QualityControl.QualityControlTest", "ResourcesProperty");
            rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string statement in sql)
                rs.DoQuery(statement);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            // Menu 1281 is activated before the entry number is typed and item 1 clicked. The OK
            // mode asserted afterwards shows order 1 was loaded with no changes pending.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            return form;
        }

        /// <summary>
        /// Replays a right-click at the given place (an item and, for grids and matrices, a column
        /// and row) and picks menuUid while the click is handled, as a user picking from the shown
        /// menu would. With typeOpened null it returns null. Otherwise it returns the one form of
        /// that type that was not open before; Single throws if none or more than one appeared.
        /// </summary>
        static Gui.Form RightClickAndPick(Gui.Application application, Gui.Form form, string menuUid, string typeOpened, params string[] place)
        {
            // UniqueIDs of the forms open before the click, used to tell the newly opened form
            // from older forms of the same type.
            var before = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i).UniqueID).ToList();
            Gui.RightClickEventHandler click = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Lets the event go on to the screen's own right-click handling.
                bubble = true;
                // Only the before-action event of this order's form picks the entry, so a
                // right-click on another form, or the after-action event, picks nothing.
                if (info.BeforeAction && info.FormUID == form.UniqueID) application.ActivateMenuItem(menuUid);
            };
            application.RightClickEvent += click;
            try
            {
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "rclick", new[] { form.UniqueID }.Concat(place).ToList() });
            }
            finally
            {
                // Removed even if the click throws, so a later right-click does not pick the entry
                // again.
                application.RightClickEvent -= click;
            }
            return typeOpened == null ? null : Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i))
                .Single(f => f.TypeEx == typeOpened && !before.Contains(f.UniqueID));
        }

        /// <summary>
        /// Operation OP10 has three resource lines: PRESS and ROBOT differ in U_IssueType (M
        /// against B), and PRESS and IDLE differ in U_Active (Y against N). Only PRESS should reach
        /// the time recording, once with time type S and once with R.
        /// </summary>
        [Fact]
        public void TheOperationsTimeRecordingTakesItsAsRequiredResourcesPlannedTimes()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_otr", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 10, 'RL')",
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\") VALUES (1, 1, 1, 'RT', 1, 'OP10')",
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RscType\", \"U_IssueType\", \"U_Active\", " +
                    "\"U_SetupTotal\", \"U_RunTotal\", \"U_Qty\", \"U_NrOfResources\") VALUES " +
                    "(1, 1, 1, 'RT', 1, 'OP10', 'PRESS', 'M', 'M', 'Y', 1800, 3600, 10, 2), " +
                    "(1, 2, 2, 'RT', 1, 'OP10', 'ROBOT', 'M', 'B', 'Y', 600, 600, 10, 1), " +
                    "(1, 3, 3, 'RT', 1, 'OP10', 'IDLE', 'M', 'M', 'N', 600, 600, 10, 1)",
            }, out Gui.Application application, out _);
            ((Gui.Matrix)order.Items.Item("Operation").Specific).SelectRow(1, true, false);

            // Matrix rows count from 1, so row 1 of the Operation matrix is OP10's line, selected
            // just before the right-click on it.
            Gui.Form recording = RightClickAndPick(application, order, "DORBEFEN_M_TR_OPR", "DORBEFEN_OperTimeRec", "Operation", "noCol", "1");
            try
            {
                Gui.DBDataSource lines = recording.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
                // Lines with a blank resource code are skipped, and values are trimmed before they
                // are compared.
                var filled = Enumerable.Range(0, lines.Size).Where(i => lines.GetValue("U_RscCode", i).Trim() != "")
                    .Select(i => $"{lines.GetValue("U_RscCode", i).Trim()} {lines.GetValue("U_TimeType", i).Trim()} {lines.GetValue("U_OprCode", i).Trim()} {lines.GetValue("U_BaseEntry", i).Trim()}")
                    .ToArray();
                // PRESS gets two lines, with time types S and R, both for OP10 and base entry 1,
                // the order's DocEntry.
                Assert.Equal(new[] { "PRESS S OP10 1", "PRESS R OP10 1" }, filled);
            }
            finally
            {
                recording.Close();
                order.Close();
            }
        }

        [Fact]
        public void TheOperationsTimeRecordingLeavesOutTheRunOfAResourceReceiptedBeyondItsQuantity()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_otr_over", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 10, 'RL')",
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\") VALUES (1, 1, 1, 'RT', 1, 'OP10')",
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RscType\", \"U_IssueType\", \"U_Active\", " +
                    "\"U_SetupTotal\", \"U_RunTotal\", \"U_Qty\", \"U_NrOfResources\") VALUES (1, 1, 1, 'RT', 1, 'OP10', 'PRESS', 'M', 'M', 'Y', 1800, 3600, 10, 1)",
                "INSERT INTO \"@DORBEFEN_OTR1\" (\"DocEntry\", \"LineId\", \"U_BaseEntry\", \"U_BaseLineNum\", \"U_RscCode\", \"U_ReceiptedQty\") VALUES (1, 1, 1, 1, 'PRESS', 12)",
            }, out Gui.Application application, out _);
            ((Gui.Matrix)order.Items.Item("Operation").Specific).SelectRow(1, true, false);

            Gui.Form recording = RightClickAndPick(application, order, "DORBEFEN_M_TR_OPR", "DORBEFEN_OperTimeRec", "Operation", "noCol", "1");
            try
            {
                Gui.DBDataSource lines = recording.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
                var filled = Enumerable.Range(0, lines.Size).Where(i => lines.GetValue("U_RscCode", i).Trim() != "")
                    .Select(i => $"{lines.GetValue("U_RscCode", i).Trim()} {lines.GetValue("U_TimeType", i).Trim()}")
                    .ToArray();
                Assert.Equal(new[] { "PRESS S" }, filled);
            }
            finally
            {
                recording.Close();
                order.Close();
            }
        }

        [Fact]
        public void TheOperationPropertiesAddRowEntryShowsTheNewLineAboveTheClickedProperty()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_oprprp", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 10, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR13\" (\"DocEntry\", \"LineId\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\", \"U_PrpCode\") VALUES (1, 1, 'RT', 'OP10', 1, 'TEMP')",
            }, out Gui.Application application, out _);
            Gui.DataTable shown = order.DataSources.DataTables.Item("OperPrpDT");
            shown.Rows.Add(1);
            shown.SetValue("U_PrpCode", 0, "TEMP");
            shown.SetValue("U_RtgCode", 0, "RT");
            shown.SetValue("U_OprCode", 0, "OP10");
            shown.SetValue("U_RtgOprCode", 0, 1);
            try
            {
                RightClickAndPick(application, order, "_MOOperPrpAdd0", null, "OperPrpGrd", "U_PrpCode", "0");

                // The leading space in the first entry is the new row's empty property code.
                Assert.Equal(new[] { " RT OP10 1", "TEMP RT OP10 1" }, Enumerable.Range(0, shown.Rows.Count)
                    .Select(i => $"{shown.GetValue("U_PrpCode", i)} {shown.GetValue("U_RtgCode", i)} {shown.GetValue("U_OprCode", i)} {shown.GetValue("U_RtgOprCode", i)}").ToArray());
            }
            finally
            {
                order.Close();
            }
        }

        /// <summary>
        /// Order 1 has quantity 10 with 6 actual. Components RM (planned 10, actual 4) and BF
        /// differ in U_IssueType, M against B. The issue entry must put only RM on a pick order
        /// line, and the receipt entry must plan FG with quantity 4.
        /// </summary>
        [Fact]
        public void TheIssueAndReceiptEntriesMakeThePickOrderOfTheManualComponentsAndThePickReceiptOfTheProduct()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_pick", new[]
            {
                "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_RefrMoFrm\" = 'N'",
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('RM', 'Flour'), ('BF', 'Salt'), ('FG', 'Bread')",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_ActualQty\", \"U_Warehouse\", \"U_Status\") VALUES (1, 1, 'FG', 10, 6, 'W2', 'RL')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_WhsCode\", \"U_PlannedQty\", \"U_ActualQty\", \"U_IssueType\") " +
                    "VALUES (1, 1, 1, 1, 'RM', 'W1', 10, 4, 'M'), (1, 2, 2, 2, 'BF', 'W1', 3, 0, 'B')",
            }, out Gui.Application application, out Recordset rs);

            // The pick order made is then opened by its menu entry, which a test does not have (the screen's licence check
            // would refuse it anyway).
            RightClickAndPick(application, order, "DORBEFEN_forProd", null, "docEntry");
            try
            {
                rs.DoQuery("SELECT \"U_ItemCode\", \"U_BaseEntry\", \"U_BaseLineNo\" FROM \"@DORBEFEN_POR1\" WHERE COALESCE(\"U_ItemCode\", '') <> ''");
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("RM 1 1", $"{rs.Fields.Item("U_ItemCode").Value} {rs.Fields.Item("U_BaseEntry").Value} {rs.Fields.Item("U_BaseLineNo").Value}");

                RightClickAndPick(application, order, "DORBEFEN_fromProd", null, "docEntry");
                // The pick receipt's line is found by base entry 1, the order's DocEntry.
                rs.DoQuery("SELECT \"U_ItemCode\", \"U_BaseRef\", \"U_PlannedQty\" FROM \"@DORBEFEN_PRE1\" WHERE \"U_BaseEntry\" = 1");
                Assert.Equal(1, rs.RecordCount);
                // The planned 4 matches the order's quantity 10 less its actual quantity 6.
                Assert.Equal("FG HR 4", $"{rs.Fields.Item("U_ItemCode").Value} {rs.Fields.Item("U_BaseRef").Value} {rs.Fields.Item("U_PlannedQty").Value}");
            }
            finally
            {
                order.Close();
            }
        }

        /// <summary>
        /// The order has property TEMP on resources 1 and 2 of OP10, and the grid shows resource
        /// 1's line. After the add entry, the data source must gain an empty line for resource 1
        /// ahead of the existing two, and the grid must show two rows.
        /// </summary>
        [Fact]
        public void TheResourcePropertiesAddRowEntryPutsAnEmptyLineOfTheResourceAboveTheClickedProperty()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_resprp", new[]
            {
                "INSERT INTO \"@DORBEFEN_OPRR\" (\"Code\", \"Name\", \"U_RscPrpCode\", \"U_RscPrpName\") VALUES ('TEMP', 'TEMP', 'TEMP', 'Temperature')",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 10, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR17\" (\"DocEntry\", \"LineId\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\", \"U_RtOpRscCode\", \"U_PrpCode\") " +
                    "VALUES (1, 1, 'RT', 'OP10', 1, 1, 'TEMP'), (1, 2, 'RT', 'OP10', 1, 2, 'TEMP')",
            }, out Gui.Application application, out _);
            Gui.DataTable shown = order.DataSources.DataTables.Item("ResPropDT");
            shown.Rows.Add(1);
            shown.SetValue("U_PrpCode", 0, "TEMP");
            shown.SetValue("U_RtgCode", 0, "RT");
            shown.SetValue("U_OprCode", 0, "OP10");
            shown.SetValue("U_RtgOprCode", 0, 1);
            shown.SetValue("U_RtOpRscCode", 0, 1);
            try
            {
                RightClickAndPick(application, order, "_MOResPrpAdd0", null, "ResPrpGrd", "U_PrpCode", "0");

                // The new line comes first, with an empty property code and resource 1; the two
                // stored lines follow in their original order.
                Gui.DBDataSource lines = order.DataSources.DBDataSources.Item("@DORBEFEN_MOR17");
                Assert.Equal(new[] { " OP10 1 1", "TEMP OP10 1 1", "TEMP OP10 1 2" }, Enumerable.Range(0, lines.Size)
                    .Select(i => $"{lines.GetValue("U_PrpCode", i).Trim()} {lines.GetValue("U_OprCode", i).Trim()} {lines.GetValue("U_RtgOprCode", i).Trim()} {lines.GetValue("U_RtOpRscCode", i).Trim()}").ToArray());
                // The test never sets PrpName, so Temperature comes from the screen refilling the
                // grid from @DORBEFEN_OPRR. Only resource 1's lines are shown, so there are two
                // rows, not three.
                Assert.Equal(new[] { " ", "TEMP Temperature" }, Enumerable.Range(0, shown.Rows.Count).Select(i => $"{shown.GetValue("U_PrpCode", i)} {shown.GetValue("PrpName", i)}").ToArray());
            }
            finally
            {
                order.Close();
            }
        }

        [Fact]
        public void TheOperationBindingEntryOpensTheBindingScreenWithTheOrdersOperations()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_opbind", new[]
            {
                "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('OP10', 'OP10', 'OP10', 'Mixing'), ('OP20', 'OP20', 'OP20', 'Baking')",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 10, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\") VALUES (1, 1, 1, 'RT', 1, 'OP10'), (1, 2, 2, 'RT', 2, 'OP20')",
            }, out Gui.Application application, out _);

            Gui.Form binding = RightClickAndPick(application, order, "DORBEFEN_MOR_OPRBindOpen", "DORBEFEN_MOROpBind", "docEntry");
            try
            {
                Gui.DataTable operations = binding.DataSources.DataTables.Item("OBOpDT");
                // Operation names are looked up by operation code from @DORBEFEN_OOPR.
                Assert.Equal(new[] { "1 OP10 Mixing", "2 OP20 Baking" }, Enumerable.Range(0, operations.Rows.Count)
                    .Select(i => $"{operations.GetValue("U_RtgOprCode", i)} {operations.GetValue("U_OprCode", i)} {operations.GetValue("OperName", i)}").ToArray());
                var choice = ((Gui.ComboBox)binding.Items.Item("OBPoprCbx").Specific).ValidValues;
                // Each combo value is the routing operation code, and its description is the
                // operation code.
                Assert.Equal(new[] { "1 OP10", "2 OP20" }, Enumerable.Range(0, choice.Count).Select(i => $"{choice.Item(i).Value} {choice.Item(i).Description}").ToArray());
                // The order records its child form's UniqueID in ChildForm, and the binding screen
                // records its father's UniqueID in FatherUID.
                Assert.Equal(binding.UniqueID, order.DataSources.UserDataSources.Item("ChildForm").Value);
                Assert.Equal(order.UniqueID, binding.DataSources.UserDataSources.Item("FatherUID").Value);
            }
            finally
            {
                // The binding screen is closed before the order that opened it.
                binding.Close();
                order.Close();
            }
        }
    }
}
