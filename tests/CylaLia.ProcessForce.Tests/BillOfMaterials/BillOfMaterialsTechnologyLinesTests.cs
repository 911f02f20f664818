/*
 * Tests the technology screen on bills it finds. The first test finds a two-line bill by its item
 * and checks the header quantity and a line. It then adds a routing with a remark, saves, and
 * checks through the company that the remark and both lines are stored. The second test types a
 * quantity on an input binding row of tab_4 and checks the ratio the screen writes into that row.
 * Each test builds a database of its own and runs the user's actions through the reflected command
 * runner.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials technology screen (menu DORBEFEN_81) behind the licence check, on a database of its own: a
    /// bill found there shows the header fields and lines its own screen edits, and an update of its routings there
    /// keeps the lines, which the screen writes back with the bill.
    /// </summary>
    public class BillOfMaterialsTechnologyLinesTests
    {
        [Fact]
        public void ABillFoundShowsItsLinesAndAnUpdateOfItsRoutingsKeepsThem()
        {
            const string database = "sbo_test_bomt_lines";
            var company = FreshDatabase.Make(database, "BillOfMaterials");
            try
            {
                // Bill B1 of item BOMT-CAKE, quantity 2, with lines FLOUR 3 and SUGAR 5; these
                // numbers are what the later assertions read back.
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Quantity"") VALUES ('B1', 'B1', 'BOMT-CAKE', 2);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Quantity"") VALUES ('B1', 1, 'FLOUR', 3), ('B1', 2, 'SUGAR', 5)");
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                // Do passes its first argument as the command name and the rest as that command's
                // argument list.
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });
                // Menu 1281, then item 7 set to the item and button 1 pressed, is the same
                // sequence the own-lines tests use to find a bill.
                application.ActivateMenuItem("1281");
                Do("set", form.UniqueID, "7", "BOMT-CAKE");
                Do("press", form.UniqueID, "1");
                var lines = (Gui.Matrix)form.Items.Item("BomItems").Specific;
                // Expects the header Quantity "2" and, in matrix row 2 (cells count from 1), the
                // second line's item SUGAR.
                Assert.Equal("2 SUGAR", ((Gui.EditText)form.Items.Item("Quantity").Specific).Value + " " + ((Gui.EditText)lines.Columns.Item("U_ItemCode").Cells.Item(2).Specific).Value);

                var routings = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                // The routing is put into the database source, and the matrix reloads from it.
                // Only then does row 1 exist for the cell action to type the remark "first" into.
                routings.InsertRecord(0);
                routings.SetValue("U_RtgCode", 0, "RTG-CUT");
                ((Gui.Matrix)form.Items.Item("Routings").Specific).LoadFromDataSource();
                Do("cell", form.UniqueID, "Routings", "U_Remarks", "1", "first");
                Do("press", form.UniqueID, "1");

                // After the update the matrix still has both lines. The stored bill holds the
                // routing with its remark and both lines with their quantities, ordered by LineId.
                Assert.Equal(2, lines.RowCount);
                Assert.Equal("RTG-CUT first", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_Remarks"" FROM ""@DORBEFEN_BOM11"""));
                Assert.Equal("FLOUR 3 | SUGAR 5", ClientUser.Rows(company, @"SELECT ""U_ItemCode"", CAST(""U_Quantity"" AS INTEGER) FROM ""@DORBEFEN_BOM1"" ORDER BY ""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AQuantityTypedOnABindingRowTheBillDoesNotHoldGivesTheRowItsRatio()
        {
            const string database = "sbo_test_bomt_bindrow";
            var company = FreshDatabase.Make(database, "BillOfMaterials");
            try
            {
                // Here the bill's quantity is 1, and its one line FLOUR has quantity 4 and result
                // 4, the base the ratio is measured against.
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Quantity"") VALUES ('B1', 'B1', 'BOMT-CAKE', 1);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_LineNum"", ""U_ItemCode"", ""U_Quantity"", ""U_Result"") VALUES ('B1', 1, 1, 'FLOUR', 4, 4)");
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                void Do(params string[] action) => run.Invoke(null, new object[] { application, action[0], new List<string>(action).GetRange(1, action.Length - 1) });
                application.ActivateMenuItem("1281");
                Do("set", form.UniqueID, "7", "BOMT-CAKE");
                Do("press", form.UniqueID, "1");
                Do("press", form.UniqueID, "tab_4");

                var inputs = form.DataSources.DataTables.Item("OBSelIN");
                inputs.Rows.Add(1);
                inputs.SetValue("U_ItemType", 0, "IT");
                inputs.SetValue("U_ItemCode", 0, "FLOUR");
                inputs.SetValue("U_BaseLine", 0, 1);
                inputs.SetValue("U_RtgCode", 0, "RTG-CUT");
                inputs.SetValue("U_RtgOprCode", 0, 1);
                inputs.SetValue("U_IOOprCode", 0, 1);
                inputs.SetValue("U_Direction", 0, "I");
                // Typing 1 in row 0's quantity leaves 0.25 in U_Ratio, which equals 1 divided by
                // the line's 4.
                Do("cell", form.UniqueID, "OBSelInGrd", "U_Quantity", "0", "1");

                Assert.Equal(0.25, (double)inputs.GetValue("U_Ratio", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
