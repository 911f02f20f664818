// The cost roll-over screen (menu DORBEFEN_CROV, form DORBEFEN_CostRollOver), opened behind the licence check: its
// Run button copies the item costing and resource costing of one cost category onto another, made for it when it
// has none (the roll-over performer, as the screen runs it while the new costing is off).
using System.Collections.Generic;
using System.Globalization;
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
    /// Drives the cost roll-over screen through its controls on fresh databases and checks what a
    /// run writes to the costing tables and the configuration.
    /// </summary>
    public class CostRollOverTests
    {
        [Fact]
        public void RunCopiesTheSourceCategorysCostsOntoTheTarget()
        {
            // This makes a fresh database with the costing, category, item details, configuration
            // and bill of materials tables.
            Company company = FreshDatabase.Make("sbo_test_costing_rov", "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting", "ItemDetails", "Configuration", "BillOfMaterials");
            try
            {
                // Item BUY1 (revision R1) costs 4 with a fixed overhead of 1 in category 000 and has no costing in 001;
                // resource RES1 has a run hour rate of 30 in 000 and none in 001.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Each statement runs as its own query on the same recordset.
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"EvalSystem\") VALUES ('BUY1', 'Bought item', 'S')",
                    "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('D1', 'D1', 'BUY1')",
                    "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Default\") VALUES ('D1', 1, 'R1', 'Y')",
                    "INSERT INTO \"@DORBEFEN_OCCT\" (\"Code\", \"Name\", \"U_CostCode\", \"U_CostName\", \"U_Active\") VALUES ('N1', 'N1', '001', 'Next year', 'Y')",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('C0', 'C0', 'BUY1', 'R1', '000')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_Type\", \"U_ItemCost\", \"U_FixOH\", \"U_FixOHSubTotal\", \"U_Total\") " +
                        "VALUES ('C0', 1, 'Y', 'ALL', 'ML', 4, 1, 1, 5)",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_TCMaterial\", \"U_TCFixOH\", \"U_TCTotal\") " +
                        "VALUES ('C0', 1, 'Y', 'ALL', '4', '1', '5')",
                    "INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('R0', 'R0', 'RES1', '000')",
                    "INSERT INTO \"@DORBEFEN_RCT1\" (\"Code\", \"LineId\", \"U_CostType\", \"U_HourRate\", \"U_Total\") VALUES ('R0', 1, 'RT', 30, 30)",
                })
                    rs.DoQuery(sql);

                // The UI API is connected only after seeding. Then the handlers are registered and
                // the form is loaded from its menu entry.
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CROV").LoadForm();
                // Commands.Run is found by reflection because it is not public. It takes the
                // application, a command name and that command's arguments.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // GetRange(1, Length - 1) drops the command name. For example, { "set", id,
                // "FrItmTbx", "BUY1" } runs "set" with { id, "FrItmTbx", "BUY1" }. The range and
                // both categories are set before RunBtn is pressed.
                foreach (string[] command in new[]
                {
                    new[] { "set", form.UniqueID, "FrItmTbx", "BUY1" },
                    new[] { "set", form.UniqueID, "ToItmTbx", "BUY1" },
                    new[] { "set", form.UniqueID, "FrCatCmb", "000" },
                    new[] { "set", form.UniqueID, "ToCatCmb", "001" },
                    new[] { "press", form.UniqueID, "RunBtn" },
                })
                    run.Invoke(null, new object[] { application, command[0], new List<string>(command).GetRange(1, command.Length - 1) });

                // The target category's costing is found through its header row, since 001 had
                // none before the run.
                rs.DoQuery("SELECT \"U_ItemCost\", \"U_Total\" FROM \"@DORBEFEN_ITC1\" T0 JOIN \"@DORBEFEN_OITC\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T1.\"U_CostCategoryCode\" = '001'");
                // Values are read as text and parsed with the invariant culture, so a decimal
                // point parses the same on any machine.
                Assert.Equal(4.0, double.Parse(rs.Fields.Item("U_ItemCost").Value.ToString(), CultureInfo.InvariantCulture));
                // The total 5 is the item cost 4 plus the fixed overhead 1, carried over
                // unchanged.
                Assert.Equal(5.0, double.Parse(rs.Fields.Item("U_Total").Value.ToString(), CultureInfo.InvariantCulture));
                rs.DoQuery("SELECT \"U_TCTotal\" FROM \"@DORBEFEN_ITC5\" T0 JOIN \"@DORBEFEN_OITC\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T1.\"U_CostCategoryCode\" = '001'");
                // This column was seeded as text ('5'), so it is compared as trimmed text.
                Assert.Equal("5", rs.Fields.Item("U_TCTotal").Value.ToString().Trim());
                rs.DoQuery("SELECT \"U_HourRate\" FROM \"@DORBEFEN_RCT1\" T0 JOIN \"@DORBEFEN_ORCT\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T1.\"U_CostCategoryCode\" = '001' AND T0.\"U_CostType\" = 'RT'");
                // RES1's run hour rate of 30 is copied from 000 to 001.
                Assert.Equal(30.0, double.Parse(rs.Fields.Item("U_HourRate").Value.ToString(), CultureInfo.InvariantCulture));
            }
            finally
            {
                // The company disconnects even when an assertion fails.
                company.Disconnect();
            }
        }

        // With the new costing on and costs kept per warehouse, a run first saves its settings in the configuration;
        // the chosen warehouse W'1 is kept there as a quoted list element.
        [Fact]
        public void TheSavedRollOverSettingsKeepAWarehouseCodeWithAQuote()
        {
            // There are no bill of materials or resource costing tables here, since only the saved
            // settings are checked.
            Company company = FreshDatabase.Make("sbo_test_costing_rovwhs", "Costing.ItemCosting", "Costing.CostCategory", "ItemDetails", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Several statements run in one query. The warehouse W'1 is written with its quote
                // doubled, as SQL requires inside a literal.
                rs.DoQuery(@"UPDATE ""OADM"" SET ""PriceSys"" = 'Y';
                    UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableNewCosting"" = 'Y';
                    INSERT INTO ""OWHS"" (""WhsCode"", ""DropShip"") VALUES ('W''1', 'N');
                    INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""EvalSystem"") VALUES ('BUY1', 'Bought item', 'S');
                    INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('D1', 'D1', 'BUY1');
                    INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Default"") VALUES ('D1', 1, 'R1', 'Y');
                    INSERT INTO ""@DORBEFEN_OCCT"" (""Code"", ""Name"", ""U_CostCode"", ""U_CostName"", ""U_Active"") VALUES ('N1', 'N1', '001', 'Next year', 'Y')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // The same screen is set up as in the first test, after seeding.
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CROV").LoadForm();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                foreach (string[] command in new[]
                {
                    new[] { "set", form.UniqueID, "FrItmTbx", "BUY1" },
                    new[] { "set", form.UniqueID, "ToItmTbx", "BUY1" },
                    new[] { "set", form.UniqueID, "FrCatCmb", "000" },
                    new[] { "set", form.UniqueID, "ToCatCmb", "001" },
                    new[] { "press", form.UniqueID, "RunBtn" },
                })
                    run.Invoke(null, new object[] { application, command[0], new List<string>(command).GetRange(1, command.Length - 1) });

                // The settings are read back from the configuration row with code 1.
                rs.DoQuery("SELECT \"U_ROWarehouses\" FROM \"@DORBEFEN_CONFIG\" WHERE \"Code\" = '1'");
                // The warehouse is kept as an N-prefixed SQL string literal with its quote
                // doubled, so W'1 becomes N'W''1'.
                Assert.Equal("N'W''1'", rs.Fields.Item("U_ROWarehouses").Value.ToString());
            }
            finally
            {
                // The company disconnects even when an assertion fails.
                company.Disconnect();
            }
        }
    }
}
