// The cost roll-up screen (menu DORBEFEN_CRUP, form DORBEFEN_CostRollUp), opened behind the licence check: its Run
// button rolls a bill of materials' costs up into its item costing's rolled costs (the roll-up performer, as the
// screen runs it while the new costing is off).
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
    /// Runs the cost roll-up screen over one made item and checks the rolled costs written to its
    /// costing line. It then checks the state of the screen's structure options.
    /// </summary>
    public class CostRollUpTests
    {
        [Fact]
        public void RunRollsTheComponentsAndResourcesUpIntoTheParentsRolledCost()
        {
            // This makes a fresh database with the costing, category, resource costing, bill of
            // materials, item details and configuration tables.
            Company company = FreshDatabase.Make("sbo_test_costing_rup", "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting", "BillOfMaterials", "ItemDetails", "Configuration");
            try
            {
                // PARENT's bill (revision R1) makes 2 from 4 COMP (costing 5 with a fixed overhead of 1) and an hour of
                // RES1 (30 an hour) on routing RT1, all in cost category 001.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // COMP's costing line has item cost 5, fixed overhead 1 and total 6. PARENT's
                // costing line CP names routing RT1, the same routing as the bill's resource line.
                // RES1's costing in 001 holds a run rate of 30.
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('PARENT', 'Made item'), ('COMP', 'Bought item')",
                    "INSERT INTO \"@DORBEFEN_OCCT\" (\"Code\", \"Name\", \"U_CostCode\", \"U_CostName\", \"U_Active\", \"U_Default\") VALUES ('N1', 'N1', '001', 'Next year', 'Y', 'N')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B1', 'B1', 'PARENT', 'R1', 2)",
                    "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Factor\", \"U_Result\") VALUES ('B1', 1, 'COMP', 'R1', 4, 1, 4)",
                    "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RscCode\", \"U_RunRate\", \"U_RunTime\") VALUES ('B1', 1, 'RT1', 'RES1', 'FH', 1)",
                    "INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('R1', 'R1', 'RES1', '001')",
                    "INSERT INTO \"@DORBEFEN_RCT1\" (\"Code\", \"LineId\", \"U_CostType\", \"U_HourRate\", \"U_Total\") VALUES ('R1', 1, 'RT', 30, 30)",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('CC', 'CC', 'COMP', 'R1', '001'), ('CP', 'CP', 'PARENT', 'R1', '001')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_ItemCost\", \"U_FixOH\", \"U_FixOHSubTotal\", \"U_Total\") VALUES ('CC', 1, 'Y', '01', 5, 1, 1, 6)",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_RtgCode\") VALUES ('CP', 1, 'Y', '01', 'RT1')",
                })
                    rs.DoQuery(sql);

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CRUP").LoadForm();
                // Commands.Run is found by reflection because it is not public. It takes the
                // application, a command name and the command's arguments without the name.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // The from-item and to-item are both PARENT, so only its bill is rolled. The
                // button pressed is RunNewBtn.
                foreach (string[] command in new[]
                {
                    new[] { "set", form.UniqueID, "FrItmTbx", "PARENT" },
                    new[] { "set", form.UniqueID, "ToItmTbx", "PARENT" },
                    new[] { "press", form.UniqueID, "RunNewBtn" },
                })
                    run.Invoke(null, new object[] { application, command[0], new List<string>(command).GetRange(1, command.Length - 1) });

                // Per PARENT: lower level 4 / 2 x (5 + 1) = 12, this level 1 h x 30 / 2 = 15.
                rs.DoQuery("SELECT \"U_LLMaterial\", \"U_LLTotal\", \"U_ATLResources\", \"U_TCTotal\" FROM \"@DORBEFEN_ITC5\" WHERE \"Code\" = 'CP'");
                // Material alone is 4 COMP x 5 / 2 made = 10.
                Assert.Equal(10.0, double.Parse(rs.Fields.Item("U_LLMaterial").Value.ToString(), CultureInfo.InvariantCulture));
                // With the fixed overhead, it is 4 x (5 + 1) / 2 = 12.
                Assert.Equal(12.0, double.Parse(rs.Fields.Item("U_LLTotal").Value.ToString(), CultureInfo.InvariantCulture));
                // This is the resource hour costed on this level, per unit made.
                Assert.Equal(15.0, double.Parse(rs.Fields.Item("U_ATLResources").Value.ToString(), CultureInfo.InvariantCulture));
                // The total per PARENT is the lower level 12 plus this level's resources 15, which
                // is 27.
                Assert.Equal(27.0, double.Parse(rs.Fields.Item("U_TCTotal").Value.ToString(), CultureInfo.InvariantCulture));

                // Rolling up over the structure unticked again disables its four options, the costed BOM's among them.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "OverStrCbx", "Y" } });
                // The box is ticked first, so the untick is a real change back.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "OverStrCbx", "N" } });
                // The option's state is read right after the set command returns.
                Assert.False(form.Items.Item("ClcCBOMCbx").Enabled);
            }
            finally
            {
                // The company disconnects even when an assertion fails.
                company.Disconnect();
            }
        }
    }
}
