// The item and resource costing screens (menus DORBEFEN_CITC, DORBEFEN_CRCT), opened behind the licence check: a
// costing added on them gets its lines, which the cost roll-up (menu DORBEFEN_CRUP) then works on.
using System.Collections.Generic;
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
    /// <summary>
    /// Opens the item costing, cost roll-up and resource costing screens on a fresh database in
    /// each test. It checks the lines those screens write by querying the costing tables through a
    /// DI recordset.
    /// </summary>
    public class CostingLinesTests
    {
        /// <summary>
        /// Connects to the UI API, stores the application in ConnectionHolder, loads the UI
        /// assembly, registers events in that order, and returns the stored application. Each test
        /// calls it only after writing its own database rows.
        /// </summary>
        static Gui.Application Start()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return ConnectionHolder.Application;
        }

        /// <summary>
        /// The first element is the command name and the rest are its arguments, passed as a
        /// List&lt;string&gt; to the non-public static SAPbouiCOM.Commands.Run found by reflection.
        /// For example, (application, "press", uid, "1") runs press with [uid, "1"]. An empty array
        /// throws on command[0].
        /// </summary>
        static void Run(Gui.Application application, params string[] command)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command[0], command.Skip(1).ToList() });
        }

        /// <summary>
        /// Runs the query on the given recordset, replacing its previous result, and flattens the
        /// rows into one string. Each row's fields are trimmed and joined by spaces, and rows are
        /// joined by '|', so rows 01/AC/2.5 and 02/AC/3 give "01 AC 2.5|02 AC 3". An empty result
        /// gives an empty string.
        /// </summary>
        static string Rows(Recordset rs, string sql)
        {
            rs.DoQuery(sql);
            var rows = new List<string>();
            // The loop leaves the cursor at EoF, so the recordset must be queried again before it
            // is read again.
            for (; !rs.EoF; rs.MoveNext())
                rows.Add(string.Join(" ", Enumerable.Range(0, rs.Fields.Count).Select(i => rs.Fields.Item(i).Value.ToString().Trim())));
            return string.Join("|", rows);
        }

        /// <summary>
        /// Opens a new item costing form and fills in the item, revision R1 and the category before
        /// pressing item 1. Every costing added through this helper therefore has revision R1.
        /// </summary>
        static void AddItemCosting(Gui.Application application, string item, string category)
        {
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CITC").LoadForm();
            Run(application, "set", form.UniqueID, "ItmCodTbx", item);
            Run(application, "set", form.UniqueID, "RevCodTbx", "R1");
            Run(application, "set", form.UniqueID, "CstCatTbx", category);
            Run(application, "press", form.UniqueID, "1");
        }

        // Costs kept per warehouse: a line for each of the item's warehouses but the drop-ship one, at its average
        // price (a moving average item outside category 000); found again, the item's name and unit are shown.
        [Fact]
        public void AnItemCostingAddedHasALineAWarehouseAndShowsItsItem()
        {
            // Each test passes its own database name and only the setups it needs, so its queries
            // don't see another test's rows.
            Company company = FreshDatabase.Make("sbo_test_costing_itemlines", "Costing.ItemCosting", "ItemDetails", "Configuration", "BillOfMaterials");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Warehouse 03 is the drop-ship one and has AvgPrice 4, so its absence from the
                // expected lines shows it is skipped. Warehouses 01 and 02 carry 2.5 and 3.
                rs.DoQuery(@"UPDATE ""OADM"" SET ""PriceSys"" = 'Y';
                    INSERT INTO ""OWHS"" (""WhsCode"", ""DropShip"") VALUES ('01', 'N'), ('02', 'N'), ('03', 'Y');
                    INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""EvalSystem"", ""InvntryUom"") VALUES ('BUY1', 'Bought item', 'A', 'kg');
                    INSERT INTO ""OITW"" (""ItemCode"", ""WhsCode"", ""AvgPrice"") VALUES ('BUY1', '01', 2.5), ('BUY1', '02', 3), ('BUY1', '03', 4);
                    INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"", ""U_DfltCostType"") VALUES ('BUY1', 'BUY1', 'BUY1', 'AC')");
                Gui.Application application = Start();
                AddItemCosting(application, "BUY1", "001");

                // Casting ::float::text renders 3.0 as 3 and 2.5 as 2.5, which is why the expected
                // strings have no trailing zeros.
                Assert.Equal("01 AC 2.5|02 AC 3", Rows(rs, @"SELECT ""U_WhsCode"", ""U_Type"", ""U_ItemCost""::float::text FROM ""@DORBEFEN_ITC1"" ORDER BY ""LineId"""));
                // ITC5 gets one total per warehouse, matching the ITC1 cost: 2.5 for 01 and 3 for
                // 02.
                Assert.Equal("01 2.5|02 3", Rows(rs, @"SELECT ""U_WhsCode"", ""U_TCTotal"" FROM ""@DORBEFEN_ITC5"" ORDER BY ""LineId"""));
                Gui.Form form = application.Forms.ActiveForm;
                // Menu 1281 puts the active form into find mode. Setting the item code and
                // pressing item 1 then loads the costing just added, whose item fields are
                // checked.
                application.ActivateMenuItem("1281");
                Run(application, "set", form.UniqueID, "ItmCodTbx", "BUY1");
                Run(application, "press", form.UniqueID, "1");
                Assert.Equal("Bought item kg", ((Gui.EditText)form.Items.Item("ItmNamTbx").Specific).Value + " " + ((Gui.EditText)form.Items.Item("ItmUomTbx").Specific).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }

        // A costing added for a bill's item has a rolled cost line for its routing, which the roll-up fills: 2 COMP
        // at 5 (fixed overhead 1) make 1 PARENT.
        [Fact]
        public void TheRollUpFillsTheRolledCostOfAnItemCostingAdded()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_rollupadded", "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting", "BillOfMaterials", "ItemDetails", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // COMP's costing in category 001 uses warehouse ALL at cost 5 with a fixed
                // overhead subtotal of 1. The bill makes 1 PARENT from 2 COMP on routing RT1.
                rs.DoQuery(@"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('PARENT', 'Made item'), ('COMP', 'Bought item');
                    INSERT INTO ""@DORBEFEN_OCCT"" (""Code"", ""Name"", ""U_CostCode"", ""U_CostName"", ""U_Active"", ""U_Default"") VALUES ('N1', 'N1', '001', 'Next year', 'Y', 'N');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('B1', 'B1', 'PARENT', 'R1', 1);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Revision"", ""U_Result"") VALUES ('B1', 1, 'COMP', 'R1', 2);
                    INSERT INTO ""@DORBEFEN_BOM11"" (""Code"", ""LineId"", ""U_RtgCode"") VALUES ('B1', 1, 'RT1');
                    INSERT INTO ""@DORBEFEN_OITC"" (""Code"", ""Name"", ""U_ItemCode"", ""U_RevCode"", ""U_CostCategoryCode"") VALUES ('CC', 'CC', 'COMP', 'R1', '001');
                    INSERT INTO ""@DORBEFEN_ITC1"" (""Code"", ""LineId"", ""U_Use"", ""U_WhsCode"", ""U_ItemCost"", ""U_FixOHSubTotal"") VALUES ('CC', 1, 'Y', 'ALL', 5, 1)");
                Gui.Application application = Start();
                // The costing is added before the roll-up runs, so the roll-up works on a line the
                // costing screen created.
                AddItemCosting(application, "PARENT", "001");
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CRUP").LoadForm();
                // The from and to item are both PARENT, which limits the run to that one item.
                Run(application, "set", form.UniqueID, "FrItmTbx", "PARENT");
                Run(application, "set", form.UniqueID, "ToItmTbx", "PARENT");
                Run(application, "press", form.UniqueID, "RunNewBtn");

                // Low-level material 10 is 2 × 5, and the total 12 is 2 × (5 + 1). The fixed
                // overhead counts in the total but not in the material figure.
                Assert.Equal("ALL RT1 10 12", Rows(rs, @"SELECT ""U_WhsCode"", ""U_RtgCode"", ""U_LLMaterial"", ""U_TCTotal"" FROM ""@DORBEFEN_ITC5"" T0 JOIN ""@DORBEFEN_OITC"" T1 ON T1.""Code"" = T0.""Code"" WHERE T1.""U_ItemCode"" = 'PARENT'"));
            }
            finally
            {
                company.Disconnect();
            }
        }

        // A resource costing added has its four time lines; the rates typed into one give its overhead costs and total.
        [Fact]
        public void TheRatesTypedIntoAResourceCostingLineGiveItsTotal()
        {
            Company company = FreshDatabase.Make("sbo_test_costing_rsclines", "Costing.ResourceCosting", "Costing.CostCategory", "Resources", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Only the resource master row is inserted. The costing's four time lines come
                // from adding it on the screen.
                rs.DoQuery(@"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"") VALUES ('7', '7', 'OVEN', 'Oven')");
                Gui.Application application = Start();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CRCT").LoadForm();
                Run(application, "set", form.UniqueID, "RscCodTbx", "OVEN");
                Run(application, "set", form.UniqueID, "CstCatTbx", "001");
                // Row 3 of RctCstMtx is the run time line, RT, which is third in the expected
                // order QT, ST, RT, TT.
                Run(application, "cell", form.UniqueID, "RctCstMtx", "HourRate", "3", "40");
                Run(application, "cell", form.UniqueID, "RctCstMtx", "fixOhCol", "3", "5");
                Run(application, "cell", form.UniqueID, "RctCstMtx", "varOhPCol", "3", "10");
                // The RT total of 49 traces as hour rate 40 + fixed overhead 5 + variable overhead
                // 10% of 40 (4). The other three lines stay at 0.
                Run(application, "press", form.UniqueID, "1");

                Assert.Equal("QT 0|ST 0|RT 49|TT 0", Rows(rs, @"SELECT ""U_CostType"", ""U_Total""::float::text FROM ""@DORBEFEN_RCT1"" ORDER BY ""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
