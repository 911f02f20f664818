// The costed manufacturing order screen (form DORBEFEN_CstdMoMts) filled as the order's right-click entry
// fills it: its data manager reads the order's header, material lines and resource lines with their
// planned times and the times its operation time recordings book, costed at the resource's rates of
// cost category 000, and loads them into the screen.
using System;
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
    /// <summary>
    /// Both tests seed a manufacturing order straight into the tables and fill the costed order
    /// screen through the data manager, found by reflection. They then read the results from the
    /// form's data sources and data tables.
    /// </summary>
    public class CostedManufacturingOrderCostsTests
    {
        [Fact]
        public void ShowsTheOrdersPlannedAndActualCosts()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_mor", "ManufacturingOrder", "Operations", "Resources",
                "Costing.ResourceCosting", "OperationTimeRecordings");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Description\", \"U_Revision\", \"U_RtgCode\", \"U_Quantity\", \"U_ActualQty\") " +
                        "VALUES (1, 7, 'FG', 'Bread', 'R1', 'RTG1', 5, 4)",
                    "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Description\", \"U_PlannedQty\", \"U_ActualQty\", \"U_ItemCost\", \"U_FixedCost\", \"U_VariableCost\", \"U_ActCost\") " +
                        "VALUES (1, 1, 1, 1, 'RM', 'Flour', 10, 12, 2, 0.5, 0.25, 26)",
                    "INSERT INTO \"@DORBEFEN_MOR1\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Description\", \"U_PlannedQty\", \"U_ActualQty\", \"U_ItemCost\", \"U_FixedCost\", \"U_VariableCost\", \"U_ActCost\") " +
                        "VALUES (1, 1, 1, 1, 'CP', 'Bran', 1, 1, 3, 0, 0, 2)",
                    "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_Status\") VALUES (1, 1, 1, 1, 'OP1', 10, 'ST')",
                    "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_Active\", \"U_QueueTotal\", \"U_SetupTotal\", \"U_RunTotal\", \"U_StockTotal\") " +
                        "VALUES (1, 1, 1, 1, 'OP1', 'M1', 'Y', 0, 1800, 7200, 0)",
                    "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('OP1', 'OP1', 'OP1', 'Baking')",
                    "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\") VALUES ('M1', 'M1', 'M1', 'Oven')",
                    "INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('C1', 'C1', 'M1', '000')",
                    "INSERT INTO \"@DORBEFEN_RCT1\" (\"Code\", \"LineId\", \"U_CostType\", \"U_HourRate\", \"U_FixOH\", \"U_VarOH\", \"U_Total\") VALUES " +
                        "('C1', 1, 'QT', 0, 0, 0, 0), ('C1', 2, 'ST', 20, 0, 0, 20), ('C1', 3, 'RT', 30, 6, 3, 39), ('C1', 4, 'TT', 0, 0, 0, 0)",
                    "INSERT INTO \"@DORBEFEN_OTR1\" (\"DocEntry\", \"LineId\", \"U_BaseEntry\", \"U_BaseLineNum\", \"U_TimeType\", \"U_WorkingHours\") VALUES " +
                        "(1, 1, 1, 1, 'S', 1800), (1, 2, 1, 1, 'R', 7200), (2, 1, 1, 1, 'R', 3600)",
                })
                    rs.DoQuery(sql);

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                ConnectionHolder.Application = api.GetApplication();
                Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                // What the order's right-click entry DORBEFEN_M_OPER_PLCOPERDTLS does for a saved order.
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedMor").LoadForm();
                // The type is found by name in the loaded UI assembly, and the true argument makes
                // GetType throw if it is absent.
                Type type = ui.GetType("CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data.DataManager", true);
                // The 1 matches the order's DocEntry, not its DocNum 7. Retrieve reads the order
                // before Load fills the form from what was read.
                object manager = Activator.CreateInstance(type, "", 1);
                type.GetMethod("Retrieve").Invoke(manager, null);
                type.GetMethod("Load").Invoke(manager, new object[] { form });

                string Value(string uid) => form.DataSources.UserDataSources.Item(uid).ValueEx;
                Assert.Equal("7", Value("DocNo"));
                Assert.Equal("FG", Value("ItemCode"));
                // Materials: flour 10 x (2 + 0.5 + 0.25) planned, 26 actual, less the co-product's 3 and 2.
                Assert.Equal("17", Value("PlnMCst"));
                // 24 is the flour's actual 26 less the bran's 2.
                Assert.Equal("24", Value("ActMCst"));
                // Resource: setup 0.5 h at 20, run 2 h planned and 3 h booked at 30 with overheads 6 and 3.
                Assert.Equal("70", Value("PlnRCst"));
                // 100 = 0.5 h × 20 booked + 3 h × 30 booked, the 3 h being 7200 + 3600 s across
                // the two recordings.
                Assert.Equal("100", Value("ActRCst"));
                // 18 = the 3 booked run hours × the fixed overhead 6.
                Assert.Equal("18", Value("ActRFix"));
                // 112.5 = 17 + 70 + the flour's overheads 10 × (0.5 + 0.25) = 7.5 + the planned
                // run's 2 h × (6 + 3) = 18.
                Assert.Equal("112.5", Value("PlnTot"));
                // 151 = 24 + 100 + 3 h × 6 = 18 + 3 h × 3 = 9. No material overhead is added on
                // the actual side.
                Assert.Equal("151", Value("ActTot"));

                Gui.DataTable resources = form.DataSources.DataTables.Item("RscData");
                Assert.Equal(5, resources.Rows.Count);
                Assert.Equal("OP1 - Baking", resources.GetValue("OprCode", 0));
                Assert.Equal("ST", resources.GetValue("Status", 0));
                // Row 2 is the run-time row, the one whose times and cost are checked below.
                Assert.Equal("RT", resources.GetValue("RscTimeTp", 2));
                // 7200 planned seconds show as 2:00:00.
                Assert.Equal("2:00:00", resources.GetValue("PlnTime", 2));
                // 3:00:00 is the 7200 + 3600 seconds booked across the two recording documents.
                Assert.Equal("3:00:00", resources.GetValue("ActTime", 2));
                // An hour over plan is a negative variance, as its cost variance is.
                Assert.Equal("-1:00:00.000", resources.GetValue("VarTime", 2));
                // 90 is 3 h × the hour rate 30 alone. The overheads 6 and 3 are not in this row's
                // actual cost.
                Assert.Equal(90.0, (double)resources.GetValue("ActCst", 2), 6);
                // Each matrix shows as many rows as its data table: five resource rows here, and
                // two material lines, flour and bran, below.
                Assert.Equal(5, ((Gui.Matrix)form.Items.Item("RscMtx").Specific).RowCount);
                Assert.Equal(2, ((Gui.Matrix)form.Items.Item("MatMtx").Specific).RowCount);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void MaterialCostVarianceLeavesOutThePlannedOverheads()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_mor_var", "ManufacturingOrder", "Operations", "Resources",
                "Costing.ResourceCosting", "OperationTimeRecordings");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\") VALUES (1, 1, 'FG', 1)");
                // A single line: planned quantity 1, item cost 2, fixed cost 0.5 and actual cost
                // 2.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_PlannedQty\", \"U_ItemCost\", \"U_FixedCost\", \"U_ActCost\") " +
                    "VALUES (1, 1, 1, 'RM', 1, 2, 0.5, 2)");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                ConnectionHolder.Application = api.GetApplication();
                Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedMor").LoadForm();
                Type type = ui.GetType("CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data.DataManager", true);
                object manager = Activator.CreateInstance(type, "", 1);
                type.GetMethod("Retrieve").Invoke(manager, null);
                type.GetMethod("Load").Invoke(manager, new object[] { form });

                // Planned cost 2 and actual cost 2: no cost variance, whatever the overhead.
                Assert.Equal(0.0, (double)form.DataSources.DataTables.Item("MatData").GetValue("VarCst", 0), 6);
                // The header's material variance is shown as "0".
                Assert.Equal("0", form.DataSources.UserDataSources.Item("VarMCst").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
