// The costs comparison screen's Refresh button (form DORBEFEN_CostsComp, its item handler), behind the data layer's
// check (the licence server hands out no data layer): each example batch size line gets the bill's unit costs made
// in batches of that size.
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Costing
{
    public class CostsComparisonRefreshTests
    {
        [Fact]
        public void RefreshCostsEachExampleBatchSize()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_cmp2", "Costing.CostsComparison", "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting", "BillOfMaterials", "ItemDetails", "Configuration");
            try
            {
                // PARENT's bill makes 2 from 4 COMP (costing 5 with a fixed overhead of 1) and an hour a batch of RES1
                // (30 an hour) on its roll-up default routing RT1, in cost category 001.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('PARENT', 'Made item'), ('COMP', 'Bought item')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B1', 'B1', 'PARENT', 'R1', 2)",
                    "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_Result\") VALUES ('B1', 1, 'COMP', 'R1', 4)",
                    "INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_IsRollUpDefault\") VALUES ('B1', 1, 'RT1', 'Y')",
                    "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RscCode\", \"U_RunRate\", \"U_RunTime\") VALUES ('B1', 1, 'RT1', 'RES1', 'FH', 1)",
                    "INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('R1', 'R1', 'RES1', '001')",
                    "INSERT INTO \"@DORBEFEN_RCT1\" (\"Code\", \"LineId\", \"U_CostType\", \"U_HourRate\") VALUES ('R1', 1, 'RT', 30)",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('CC', 'CC', 'COMP', 'R1', '001')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_ItemCost\", \"U_FixOHSubTotal\") VALUES ('CC', 1, 'Y', '01', 5, 1)",
                })
                    rs.DoQuery(sql);

                // The comparison of PARENT R1 in 001 with example batch sizes 2 and 4 and the new row.
                var comparison = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CostsComp) as ICostsComparison;
                comparison.U_ItemCode = "PARENT";
                comparison.U_RevisionCode = "R1";
                comparison.U_CostCategoryCode = "001";
                comparison.ExampleBatchSizes.SetCurrentLine(0);
                comparison.ExampleBatchSizes.U_BatchSize = 2;
                comparison.ExampleBatchSizes.Add();
                comparison.ExampleBatchSizes.U_BatchSize = 4;
                comparison.ExampleBatchSizes.Add();

                Type handler = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison.CostsComparisonEventHandler");
                handler.GetMethod("RefreshCosts", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Activator.CreateInstance(handler, true), new object[] { comparison });

                // Per unit: components 4 / 2 x (5 + 1) = 12; the hour's 30 over a batch of 2 is 15, over 4 is 7.5.
                comparison.ExampleBatchSizes.SetCurrentLine(0);
                Assert.Equal(10.0, comparison.ExampleBatchSizes.U_TCMaterial, 6);
                Assert.Equal(27.0, comparison.ExampleBatchSizes.U_TCTotal, 6);
                comparison.ExampleBatchSizes.SetCurrentLine(1);
                Assert.Equal(7.5, comparison.ExampleBatchSizes.U_TCResources, 6);
                Assert.Equal(19.5, comparison.ExampleBatchSizes.U_TCTotal, 6);
            }
            finally
            {
                company.Disconnect();
            }
        }

        // On the screen (menu DORBEFEN_OCMP) the item box's list (CFL_BillOfMaterials) takes the picked bill's item and
        // revision, and the routing box's list (CFL_Routings) offers only that bill's routings.
        [Fact]
        public void TheScreensBillAndRoutingListsFillTheHeader()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_cmphdr", "Costing.CostsComparison", "BillOfMaterials", "Routings");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B1', 'B1', 'PARENT', 'R1', 2);" +
                    "INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\") VALUES ('B1', 1, 'RT1');" +
                    "INSERT INTO \"@DORBEFEN_ORTG\" (\"Code\", \"Name\", \"U_RtgCode\") VALUES ('1', '1', 'RT1'), ('2', '2', 'RT2')");
                var api = new SAPbouiCOM.SboGuiApi();
                api.Connect("0");
                SAPbouiCOM.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                CylaLia.Core.UI.Events.EventRegisterHelper.Register();
                CylaLia.Core.UI.UIInitializator.ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(SAPbouiCOM.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                SAPbouiCOM.Form form = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_OCMP").LoadForm();
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "choose", new System.Collections.Generic.List<string> { form.UniqueID, "ItmCodeTbx", "B1" } });
                SAPbouiCOM.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OCMP");
                Assert.Equal("PARENT R1", header.GetValue("U_ItemCode", 0).Trim() + " " + header.GetValue("U_RevisionCode", 0).Trim());

                run.Invoke(null, new object[] { application, "choose", new System.Collections.Generic.List<string> { form.UniqueID, "RtgCodeTbx", "2" } });
                Assert.Equal(string.Empty, header.GetValue("U_RoutingCode", 0).Trim());
                run.Invoke(null, new object[] { application, "choose", new System.Collections.Generic.List<string> { form.UniqueID, "RtgCodeTbx", "1" } });
                Assert.Equal("RT1", header.GetValue("U_RoutingCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        // A stored comparison of PARENT R1 in 001 whose one example batch size line (2) is the default one, found on the
        // screen (menu DORBEFEN_OCMP).
        private static SAPbouiCOM.Form FindStoredComparison(Company company, out MethodInfo run)
        {
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OCMP\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevisionCode\", \"U_CostCategoryCode\") VALUES ('1', '1', 'PARENT', 'R1', '001');" +
                "INSERT INTO \"@DORBEFEN_CMP1\" (\"Code\", \"LineId\", \"U_IsDefault\", \"U_BatchSize\") VALUES ('1', 1, 'Y', 2)");
            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            SAPbouiCOM.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            CylaLia.Core.UI.Events.EventRegisterHelper.Register();
            CylaLia.Core.UI.UIInitializator.ItemEventRegister.RegisterAllEvents();
            run = typeof(SAPbouiCOM.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            SAPbouiCOM.Form form = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_OCMP").LoadForm();
            application.ActivateMenuItem("1281");
            run.Invoke(null, new object[] { application, "set", new System.Collections.Generic.List<string> { form.UniqueID, "ItmCodeTbx", "PARENT" } });
            run.Invoke(null, new object[] { application, "press", new System.Collections.Generic.List<string> { form.UniqueID, "1" } });
            return form;
        }

        // The default line's batch size is locked when the comparison is found, as when its bill is picked, also when it is
        // the last line.
        [Fact]
        public void AFoundComparisonsDefaultBatchSizeIsLocked()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_cmpdef", "Costing.CostsComparison", "BillOfMaterials");
            try
            {
                MethodInfo run;
                SAPbouiCOM.Form form = FindStoredComparison(company, out run);
                var matrix = (SAPbouiCOM.Matrix)form.Items.Item("DORBEFEN_CMP1").Specific;
                Assert.Equal(1, matrix.RowCount);
                Assert.False(matrix.CommonSetting.GetCellEditable(1, 3));
            }
            finally
            {
                company.Disconnect();
            }
        }

        // A right click on the last example batch size line, one with a batch size, offers its costed bill of materials.
        [Fact]
        public void TheLastBatchSizeLinesRightClickOffersItsCostedBillOfMaterials()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_cmprc", "Costing.CostsComparison", "BillOfMaterials");
            try
            {
                MethodInfo run;
                SAPbouiCOM.Form form = FindStoredComparison(company, out run);
                run.Invoke(null, new object[] { ConnectionHolder.Application, "rclick", new System.Collections.Generic.List<string> { form.UniqueID, "DORBEFEN_CMP1", "BatchSize", "1" } });
                Assert.True(form.Menu.Item("RMBCostBom").Enabled);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
