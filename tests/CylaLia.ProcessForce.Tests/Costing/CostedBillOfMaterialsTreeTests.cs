// The old costed bill of materials screen (form DORBEFEN_CstdBlMts, its GUI manager), opened from its selection
// criteria screen (DORBEFEN_CostedBomSC) behind the licence check: OK on a picked item opens the tree of its default
// revision's bill with the static costs, a click in a row's level column collapses that row and Save keeps it.
using System.Globalization;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    public class CostedBillOfMaterialsTreeTests
    {
        /// <summary>
        /// The tree is opened from the selection screen. Its static costs come only from the rows
        /// Start seeds. The test then collapses one row and checks what Save writes to the
        /// database.
        /// </summary>
        [Fact]
        public void SelectionOpensTheCostedTreeALevelClickCollapsesARowAndSaveKeepsIt()
        {
            Company company = Make("sbo_test_costing_tree");
            try
            {
                Gui.Application application = Start(company);
                // Raise is a non-public static hook in the UI library, reached by reflection. Each
                // call gives it the form, the event type and the item, column and row the event is
                // about, with an empty column and row -1 for a button.
                MethodInfo raise = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions").GetMethod("Raise", BindingFlags.Static | BindingFlags.NonPublic);

                // The criteria screen is loaded through the dispatcher key CostedBomC. The item
                // code goes straight into its user data source before item "1" is pressed.
                Gui.Form criteria = FormDispatcher.Dispatch("CostedBomC").LoadForm();
                criteria.DataSources.UserDataSources.Item("ItemCode").ValueEx = "FG";
                raise.Invoke(null, new object[] { criteria, Gui.BoEventTypes.et_ITEM_PRESSED, true, "1", "", -1, false, true, null });

                // Last of that form type is the tree the press just opened.
                Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_CstdBlMts");
                Gui.DataTable rows = form.DataSources.DataTables.Item("DataDt");
                // The final good, its raw material, its routing, operation and resource with the resource's four time rows.
                Assert.Equal(9, rows.Rows.Count);
                // Only the first five rows have distinct types. Rows 5 to 8 are the resource's
                // time rows and are not checked here.
                Assert.Equal(new[] { "FinalGood", "RawMaterial", "Routing", "Operation", "Resource" }, Enumerable.Range(0, 5).Select(i => (string)rows.GetValue("Type", i)));
                // A routing row carries the routing code in its ItemCode column, here RT1 at index
                // 2.
                Assert.Equal("RT1", rows.GetValue("ItemCode", 2));
                // Per unit: 4 / 2 x (5 + 1) = 12 from below, the hour's 30 over a batch of 2 is 15 at this level.
                double Number(object text) => double.Parse((string)text, NumberStyles.Any, CultureInfo.InvariantCulture);
                // RES1's run time of 1 hour at the RT rate of 30, spread over the bill's quantity
                // of 2, gives 30 / 2 = 15. That amount sits on the routing row.
                Assert.Equal(15, Number(rows.GetValue("AtlRes", 2)), 6);
                // 10 is the raw material's item cost alone: 4 per batch of 2 is 2 a unit, times
                // the item cost 5. The fixed overhead 1 on those 2 units is the other 2 of the 12.
                Assert.Equal(10, Number(rows.GetValue("AtlMat", 1)), 6);
                // 27 is the 12 of material and overhead plus the 15 of resource time, summed on
                // the final good's row at index 0. The header shows the same total as "27", with
                // no decimals.
                Assert.Equal(27, Number(rows.GetValue("TcTotal", 0)), 6);
                Assert.Equal("27", form.DataSources.UserDataSources.Item("TcTotal").ValueEx);

                // The click lands in the Level2 column of matrix row 3. The asserts below show
                // that this is data table row 2, the routing, so the matrix rows count from 1.
                raise.Invoke(null, new object[] { form, Gui.BoEventTypes.et_CLICK, false, "DataMtx", "Level2", 3, false, true, null });
                // Collapsing the routing hides its six rows below it: the operation, the resource
                // and its four time rows. That leaves 9 - 6 = 3 rows: final good, raw material and
                // routing.
                Assert.Equal(3, rows.Rows.Count);
                Assert.Equal("Y", rows.GetValue("Collapsed", 2));

                // Save keeps the tree as a saved costed bill of materials: its totals and a line a row (the raw material, routing, operation, resource).
                raise.Invoke(null, new object[] { form, Gui.BoEventTypes.et_ITEM_PRESSED, true, "SaveBtn", "", -1, false, true, null });
                var saved = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The subquery counts the @DORBEFEN_CBM1 lines sharing the header's Code. The
                // third field is therefore the line count of the saved header.
                saved.DoQuery("SELECT T0.\"U_ItemCode\", T0.\"U_TCTotal\", (SELECT COUNT(*) FROM \"@DORBEFEN_CBM1\" T1 WHERE T1.\"Code\" = T0.\"Code\") FROM \"@DORBEFEN_OCBM\" T0");
                Assert.Equal(1, saved.RecordCount);
                Assert.Equal("FG", saved.Fields.Item(0).Value);
                Assert.Equal(27, System.Convert.ToDouble(saved.Fields.Item(1).Value), 6);
                // Four lines are saved although only three rows are shown after the collapse, so
                // the collapsed rows are saved too. The four time rows get no line.
                Assert.Equal(4, System.Convert.ToInt32(saved.Fields.Item(2).Value));
            }
            finally
            {
                // Both steps sit in finally, so a failed assert still closes the trees and
                // releases the connection.
                CloseTrees();
                company.Disconnect();
            }
        }

        [Fact]
        public void TheItemLinkOfARoutingOperationOrResourceRowAsksForThatRowsOwnScreen()
        {
            Company company = Make("sbo_test_costing_rowlink");
            try
            {
                // These master records have the Codes 10, 20 and 30. RT1, OP1 and RES1, the codes
                // the bill's rows carry, appear only in their U_ columns.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_ORTG\" (\"Code\", \"Name\", \"U_RtgCode\") VALUES ('10', '10', 'RT1')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\") VALUES ('20', '20', 'OP1')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\") VALUES ('30', '30', 'RES1')");
                Gui.Application application = Start(company);
                MethodInfo raise = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions").GetMethod("Raise", BindingFlags.Static | BindingFlags.NonPublic);
                Gui.Form criteria = FormDispatcher.Dispatch("CostedBomC").LoadForm();
                criteria.DataSources.UserDataSources.Item("ItemCode").ValueEx = "FG";
                raise.Invoke(null, new object[] { criteria, Gui.BoEventTypes.et_ITEM_PRESSED, true, "1", "", -1, false, true, null });
                Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_CstdBlMts");

                // The four entries are added under parent 4352, each with its own ID as its
                // caption, so they exist when the links ask for them.
                string menus = "<Application><Menus><action type=\"add\">" + string.Concat(new[] { "DORBEFEN_12", "DORBEFEN_13", "DORBEFEN_14", "DORBEFEN_81" }
                    .Select(m => "<Menu UniqueID=\"" + m + "\" FatherUID=\"4352\" String=\"" + m + "\"/>")) + "</action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                var asked = new System.Collections.Generic.List<string>();
                // The handler lets every menu event bubble on. It records only the before-action
                // pass of DORBEFEN_ entries, so the list keeps the order in which the links asked.
                application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
                {
                    bubble = true;
                    if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                        asked.Add(menu.MenuUID);
                };
                // Commands.Run is another non-public hook. "link" on the ItemCode column of
                // DataMtx is run for matrix rows 3, 4 and 5, which are the routing, operation and
                // resource rows (data table rows 2 to 4).
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                foreach (string row in new[] { "3", "4", "5" })
                    run.Invoke(null, new object[] { application, "link", new System.Collections.Generic.List<string> { form.UniqueID, "DataMtx", "ItemCode", row } });

                // The routing row asks for DORBEFEN_13, the operation row for DORBEFEN_14 and the
                // resource row for DORBEFEN_12, each once.
                Assert.Equal(new[] { "DORBEFEN_13", "DORBEFEN_14", "DORBEFEN_12" }, asked);
            }
            finally
            {
                CloseTrees();
                company.Disconnect();
            }
        }

        [Fact]
        public void CostsComparisonEntryOpensTheTreeForTheExampleBatchSize()
        {
            Company company = Make("sbo_test_costing_cmp");
            try
            {
                Gui.Application application = Start(company);
                // The comparison's right click remembered B1 in 000 on RT1 for an example batch size of 4.
                System.Type initializer = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison.CostsComparisonContextMenuInitializer");
                // The four public static fields are written by reflection before the comparison
                // form loads and before RMBCostBom is activated.
                initializer.GetField("CurrentBomCode").SetValue(null, "B1");
                initializer.GetField("CurrentCostCategory").SetValue(null, "000");
                initializer.GetField("CurrentRoutingCode").SetValue(null, "RT1");
                initializer.GetField("CurrentBatchSize").SetValue(null, 4.0);
                FormDispatcher.Dispatch("DORBEFEN_OCMP").LoadForm();

                // RMBCostBom opens the tree from the values held in those fields.
                application.ActivateMenuItem("RMBCostBom");

                Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_CstdBlMts");
                Gui.UserDataSources header = form.DataSources.UserDataSources;
                Assert.Equal("RT1", header.Item("RtgCode").ValueEx);
                Assert.Equal("4", header.Item("BatchSize").ValueEx);
                // 27 a unit (the static costs, for a batch of the bill's quantity) in a batch of 4.
                Assert.Equal("108", header.Item("TotalValue").ValueEx);
                // The entry clears CurrentBomCode once it has opened the tree.
                Assert.Equal("", initializer.GetField("CurrentBomCode").GetValue(null));
            }
            finally
            {
                CloseTrees();
                company.Disconnect();
            }
        }

        [Fact]
        public void TheBillOfMaterialsCostedBomEntryOpensTheTreeOfTheShownBill()
        {
            Company company = Make("sbo_test_costing_bomctx_cbom");
            try
            {
                Gui.Application application = Start(company);
                // The bill of materials screen (its right-click handler, BillOfMaterialsContextMenuEventHandler) showing B1.
                Gui.Form bill = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                // The bill's code is written into its database data source and the form is put in
                // OK mode, as for a saved bill on screen.
                bill.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").SetValue("Code", 0, "B1");
                bill.Mode = Gui.BoFormMode.fm_OK_MODE;
                // A right click offers the entry (its context menu initializer), which is then picked.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && bill.Menu.Exists("DORBEFEN_CostedBOM"))
                        application.ActivateMenuItem("DORBEFEN_CostedBOM");
                };
                // Run "rclick" right-clicks the bill's Items item, which raises the handler above.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "rclick", new System.Collections.Generic.List<string> { bill.UniqueID, "Items" } });

                Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_CstdBlMts");
                // This is the same 27 as the selection screen gives, since B1 is the bill of FG's
                // default revision R1.
                Assert.Equal("27", form.DataSources.UserDataSources.Item("TcTotal").ValueEx);
            }
            finally
            {
                CloseTrees();
                company.Disconnect();
            }
        }

        [Fact]
        public void DynamicCalculationCostsTheBatchSizeOverTheYieldWithRealRawMaterialCosts()
        {
            Company company = Make("sbo_test_costing_dyn");
            try
            {
                Gui.Application application = Start(company);
                MethodInfo raise = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions").GetMethod("Raise", BindingFlags.Static | BindingFlags.NonPublic);
                Gui.Form criteria = FormDispatcher.Dispatch("CostedBomC").LoadForm();
                criteria.DataSources.UserDataSources.Item("ItemCode").ValueEx = "FG";
                raise.Invoke(null, new object[] { criteria, Gui.BoEventTypes.et_ITEM_PRESSED, true, "1", "", -1, false, true, null });
                Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_CstdBlMts");
                Gui.UserDataSources header = form.DataSources.UserDataSources;

                // Dynamic calculation picked, real raw material costs ticked, a batch size of 6 typed.
                header.Item("CalcType").ValueEx = "D";
                // The combo event runs with the value already in CalcType, and the form enables
                // UseRealCbx, which is checked next.
                raise.Invoke(null, new object[] { form, Gui.BoEventTypes.et_COMBO_SELECT, false, "ClcTypeCmb", "", -1, true, true, null });
                Assert.True(form.Items.Item("UseRealCbx").Enabled);
                header.Item("UseReal").ValueEx = "Y";
                header.Item("BatchSize").ValueEx = "6";
                // UseReal and the batch size are both set before the validate event on BatSizeTbx,
                // so the recalculation it triggers sees both values.
                raise.Invoke(null, new object[] { form, Gui.BoEventTypes.et_VALIDATE, false, "BatSizeTbx", "", -1, true, true, null });

                // Per unit: 4 / 2 x 3 = 6 of material; the hour's 30 over the 3 good pieces of a batch of 6 is 10.
                Gui.DataTable rows = form.DataSources.DataTables.Item("DataDt");
                double Number(object text) => double.Parse((string)text, NumberStyles.Any, CultureInfo.InvariantCulture);
                // 4 / 2 = 2 units of RM for each unit of FG, at RM's average price 3 instead of
                // its item cost 5.
                Assert.Equal(6, Number(rows.GetValue("AtlMat", 1)), 6);
                // With real costs, the fixed overhead of 1 from RM's item costing adds nothing.
                Assert.Equal(0, Number(rows.GetValue("AtlFix", 1)), 6);
                // A batch of 6 at the bill's 50 % yield gives 3 good pieces, and the hour at 30
                // spread over those 3 is 10.
                Assert.Equal(10, Number(rows.GetValue("AtlRes", 2)), 6);
                // 6 of material plus 10 of resource time is 16.
                Assert.Equal("16", header.Item("TcTotal").ValueEx);
                Assert.Equal("6", header.Item("BatchSize").ValueEx);
            }
            finally
            {
                CloseTrees();
                company.Disconnect();
            }
        }

        // The trees are closed on the test's database (their close keeps the column settings), so that no later
        // test's event reaches them on another.
        private static void CloseTrees()
        {
            // ConnectionHolder.Application is null when a test fails before Start sets it, and
            // then nothing is closed. The open trees are copied to a list first, so the closes do
            // not run over the live Forms collection.
            foreach (Gui.Form open in ConnectionHolder.Application?.Forms.Cast<Gui.Form>().Where(f => f.TypeEx == "DORBEFEN_CstdBlMts").ToList() ?? new System.Collections.Generic.List<Gui.Form>())
                open.Close();
        }

        private static Company Make(string database)
        {
            // Each test gets its own database name. The listed names say which areas' tables
            // FreshDatabase sets up in it.
            return FreshDatabase.Make(database, "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting", "Costing.CostsComparison", "Costing.CostedBillOfMaterials",
                "Costing.CostedBillOfMaterialsColumnSettings", "BillOfMaterials", "ItemDetails", "Configuration", "Routings", "Operations", "Resources");
        }

        private static Gui.Application Start(Company company)
        {
            // FG's default revision R1 has bill B1 making 2 (yield 50 %) from 4 RM (average price 3) (costing 5, fixed overhead 1) and, on its roll-up
            // default routing RT1, operation OP1 with an hour a batch of RES1 (30 an hour) in cost category 000; FG's
            // item costing holds costed lines, so no roll-up runs.
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string sql in new[]
            {
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('FG', 'Made item'), ('RM', 'Bought item')",
                "UPDATE \"OITM\" SET \"AvgPrice\" = 3 WHERE \"ItemCode\" = 'RM'",
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('FG', 'FG', 'FG')",
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Default\") VALUES ('FG', 1, 'R1', 'Y')",
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Yield\") VALUES ('B1', 'B1', 'FG', 'R1', 2, 50)",
                "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_Result\") VALUES ('B1', 1, 'RM', 'R1', 4)",
                "INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_IsRollUpDefault\") VALUES ('B1', 1, 'RT1', 'Y')",
                "INSERT INTO \"@DORBEFEN_BOM12\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\") VALUES ('B1', 1, 'RT1', 1, 'OP1', 10)",
                "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_RscCode\", \"U_RunRate\", \"U_RunTime\") VALUES ('B1', 1, 'RT1', 1, 'RES1', 'FH', 1)",
                "INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('R1', 'R1', 'RES1', '000')",
                "INSERT INTO \"@DORBEFEN_RCT1\" (\"Code\", \"LineId\", \"U_CostType\", \"U_HourRate\") VALUES ('R1', 1, 'RT', 30)",
                "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('CF', 'CF', 'FG', 'R1', '000'), ('CR', 'CR', 'RM', 'R1', '000')",
                "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_ItemCost\", \"U_FixOHSubTotal\") VALUES ('CR', 1, 'Y', 5, 1)",
                "INSERT INTO \"@DORBEFEN_ITC7\" (\"Code\", \"LineId\", \"U_LineLevel\", \"U_LineType\", \"U_RtgCode\") VALUES ('CF', 1, 0, 'RTG', 'RT1')",
            })
                rs.DoQuery(sql);

            // The connection string "0" is used. The application is kept in ConnectionHolder,
            // where CloseTrees reads it, and the UI assembly is loaded before the two event
            // registrations run.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }
    }
}
