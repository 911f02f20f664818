/*
 * Opens a stored bill in find mode and checks that pressing a routing's row number swaps the
 * operations grid to that routing. It then checks that ticking a routing's default and roll-up
 * default leaves the other routing with neither, both in the data source and in the saved table.
 * It reuses Insert and Start from the routing choice tests.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials technology screen (menu DORBEFEN_81) behind the licence check: a bill found shows its first
    /// routing's operations, a routing's row number pressed shows that routing's; the default and roll-up default ticked
    /// on a routing are that routing's alone (not on the last, empty, row) and are saved so.
    /// </summary>
    public class BillOfMaterialsTechnologyRoutingDefaultsTests
    {
        /// <summary>
        /// The sequence: find the bill, press routing row 2, tick a default before and after the
        /// right-click and menu 1292 on row 2, then save and read the table.
        /// </summary>
        [Fact]
        public void RoutingsRowsShowTheirOperationsAndTheDefaultsTickedAreTheirsAlone()
        {
            const string database = "sbo_test_bomt_rtgdefaults";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails", "Operations");
            try
            {
                // Seeds bill B1 for item BOMT-DEF with RTG-CUT holding both defaults and RTG-WELD
                // neither, plus one operation for each routing.
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('B1', 'B1', 'BOMT-DEF');
                    INSERT INTO ""@DORBEFEN_BOM11"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_IsDefault"", ""U_IsRollUpDefault"") VALUES ('B1', 1, 'RTG-CUT', 'Y', 'Y'), ('B1', 2, 'RTG-WELD', 'N', 'N');
                    INSERT INTO ""@DORBEFEN_BOM12"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_OprCode"", ""U_RtgOprCode"") VALUES ('B1', 1, 'RTG-CUT', 'OP-SAW', 1), ('B1', 2, 'RTG-WELD', 'OP-ARC', 2)");
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                // The first string is the action and the rest become the argument list;
                // GetRange(1, Length - 1) gives an empty list if only the action is passed.
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });
                var operations = form.DataSources.DataTables.Item("OprGrdDT");
                var routings = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                // Concatenates, in order, row 0's default and roll-up default, then row 1's;
                // "YYNN" means both are on RTG-CUT.
                string Flags() => routings.GetValue("U_IsDefault", 0) + routings.GetValue("U_IsRollUpDefault", 0) + routings.GetValue("U_IsDefault", 1) + routings.GetValue("U_IsRollUpDefault", 1);
                // Menu 1281 puts the form in find mode, as the screen tests assert.
                application.ActivateMenuItem("1281");
                Do("set", form.UniqueID, "7", "BOMT-DEF");
                Do("press", form.UniqueID, "1");
                Assert.Equal("OP-SAW", operations.GetValue("U_OprCode", 0));
                // Matrix rows count from 1, so row "2" is RTG-WELD, whose operation is OP-ARC.
                Do("press", form.UniqueID, "Routings", "2");
                Assert.Equal("OP-ARC", operations.GetValue("U_OprCode", 0));

                Do("cell", form.UniqueID, "Routings", "IsDefCol", "2", "Y");
                // The first tick on row 2 leaves the flags unchanged.
                Assert.Equal("YYNN", Flags());
                Do("rclick", form.UniqueID, "Routings", "rtCodCol", "2");
                Do("menu", "1292", form.UniqueID);
                Do("cell", form.UniqueID, "Routings", "IsDefCol", "2", "Y");
                Do("cell", form.UniqueID, "Routings", "IsRUDfCol", "2", "Y");
                // Only after the right-click and menu 1292 on row 2 do the ticks on row 2 move
                // both defaults; RTG-CUT's flags are cleared, giving "NNYY".
                Assert.Equal("NNYY", Flags());
                Do("press", form.UniqueID, "1");

                // The WHERE clause keeps lines with an empty routing code out of the comparison.
                Assert.Equal("RTG-CUT NN | RTG-WELD YY", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_IsDefault"" || ""U_IsRollUpDefault"" FROM ""@DORBEFEN_BOM11"" WHERE ""U_RtgCode"" <> '' ORDER BY ""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
