/*
 * Tests the technology screen's choose lists, its operations grid's Delete Row entry, and its
 * operations grid's row click. Each test makes a fresh database and seeds only the master data it
 * needs. It fills the screen's grid tables or database sources directly and then acts through the
 * reflected command runner. A choose outside the filtered list leaves the cell empty, while one
 * inside it writes the chosen record's code.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials technology screen (menu DORBEFEN_81) behind the licence check: before its lists open,
    /// the screen's handler narrows them (test protocols of the bill's item and the line's operation; machines among
    /// the active machine resources of the operation's resource lines), so a record outside them is not taken; and
    /// its context menu handler acts on the entry picked (Delete Row on the operations grid), and a click on an
    /// operation's row header shows its resources.
    /// </summary>
    public class BillOfMaterialsTechnologyListFilterTests
    {
        /// <summary>
        /// Three protocols: TP-CUT for item BOMT-F and OP-CUT, TP-WELD for BOMT-F but OP-WELD,
        /// TP-ELSE for OP-CUT but item OTHER. Only record 1 matches both.
        /// </summary>
        [Fact]
        public void TheTestProtocolListOffersOnlyTheBillItemsProtocolsOfThatOperation()
        {
            const string database = "sbo_test_billofmaterials_prcl";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "QualityControl.TestProtocol");
            try
            {
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_TestPrclCode"", ""U_ItemCode"", ""U_TrsOprCode"") VALUES
                    ('1', '1', 'TP-CUT', 'BOMT-F', 'OP-CUT'), ('2', '2', 'TP-WELD', 'BOMT-F', 'OP-WELD'), ('3', '3', 'TP-ELSE', 'OTHER', 'OP-CUT')");
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                application.ActivateMenuItem("1282");
                // The bill's item BOMT-F is one half of the filter; the operation row's OP-CUT set
                // below is the other.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-F" } });
                var shown = form.DataSources.DataTables.Item("OprGrdDT");
                shown.Rows.Add();
                shown.SetValue("U_OprCode", 0, "OP-CUT");

                // Record 2 fails on the operation and record 3 on the item. Each choose must
                // therefore leave the protocol cell empty.
                foreach (string other in new[] { "2", "3" })
                {
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprGrd", "U_TestProtocolNo", "0", other } });
                    Assert.Equal("", shown.GetValue("U_TestProtocolNo", 0));
                }
                // Record 1 passes, and the cell shows the protocol's code TP-CUT, not the record
                // code "1".
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprGrd", "U_TestProtocolNo", "0", "1" } });
                Assert.Equal("TP-CUT", shown.GetValue("U_TestProtocolNo", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void TheMachineListOffersOnlyTheOperationsMachineResources()
        {
            const string database = "sbo_test_billofmaterials_mach";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Resources");
            try
            {
                // Both resources are active, so activity alone does not tell them apart; the
                // filter has to come from the operation's resource lines.
                BillOfMaterialsTechnologyRoutingChoiceTests.Insert(database, @"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_Activity"") VALUES
                    ('1', '1', 'M-PRESS', 'Press', 'A'), ('2', '2', 'M-SAW', 'Saw', 'A')");
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                var shown = form.DataSources.DataTables.Item("OprRscGrdDT");
                // Row 0 lists M-PRESS with type M; row 1 is the line being edited, resource L-ANNA
                // with no type.
                shown.Rows.Add(2);
                shown.SetValue("U_RscCode", 0, "M-PRESS");
                shown.SetValue("U_RscType", 0, "M");
                shown.SetValue("U_RscCode", 1, "L-ANNA");

                // Choosing on row 1: M-SAW (record 2) appears on no machine line of the operation,
                // so nothing is written. M-PRESS (record 1) appears as row 0's machine resource
                // and is taken.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprRscGrd", "U_MachineCode", "1", "2" } });
                Assert.Equal("", shown.GetValue("U_MachineCode", 1));
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OprRscGrd", "U_MachineCode", "1", "1" } });
                Assert.Equal("M-PRESS", shown.GetValue("U_MachineCode", 1));
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>The operations grid's right-click Delete Row (context menu handler) takes the operation out of the bill.</summary>
        [Fact]
        public void DeleteRowOnTheOperationsGridTakesTheOperationOutOfTheBill()
        {
            const string database = "sbo_test_billofmaterials_opdel";
            var company = FreshDatabase.Make(database, "BillOfMaterials");
            try
            {
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                application.ActivateMenuItem("1282");
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-DEL" } });
                var operations = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM12");
                var shown = form.DataSources.DataTables.Item("OprGrdDT");
                // Two operations, OP-CUT as routing operation 1 and OP-WELD as 2, kept the same in
                // the database source (text numbers) and in the grid table (integers).
                shown.Rows.Add(2);
                foreach (var (row, code) in new[] { (0, "OP-CUT"), (1, "OP-WELD") })
                {
                    operations.InsertRecord(operations.Size);
                    operations.SetValue("U_RtgCode", row, "RTG-1");
                    operations.SetValue("U_RtgOprCode", row, (row + 1).ToString());
                    operations.SetValue("U_OprCode", row, code);
                    shown.SetValue("U_RtgCode", row, "RTG-1");
                    shown.SetValue("U_RtgOprCode", row, row + 1);
                    shown.SetValue("U_OprCode", row, code);
                }

                // The user picks the entry while the context menu is up.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID)
                        run.Invoke(null, new object[] { application, "menu", new List<string> { "_BMOperDel0", form.UniqueID } });
                };
                // The right-click is on row 0, OP-CUT, the operation the Delete Row entry must
                // remove.
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "OprGrd", "U_OprCode", "0" } });

                // Every record's code is read and blanks are dropped before comparing, so only
                // OP-WELD may remain.
                var left = new List<string>();
                for (int i = 0; i < operations.Size; i++)
                    left.Add(operations.GetValue("U_OprCode", i).Trim());
                Assert.Equal(new[] { "OP-WELD" }, left.FindAll(c => c.Length > 0));
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A click on an operation's row header (item handler's click) shows that operation's resources.</summary>
        [Fact]
        public void SelectingAnOperationShowsItsResources()
        {
            const string database = "sbo_test_billofmaterials_oprsel";
            var company = FreshDatabase.Make(database, "BillOfMaterials", "Resources");
            try
            {
                var application = BillOfMaterialsTechnologyRoutingChoiceTests.Start(out var run);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
                var resources = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                var shown = form.DataSources.DataTables.Item("OprGrdDT");
                shown.Rows.Add(2);
                // Each operation row gets one resource in the database source: M-SAW for OP-CUT
                // (routing operation 1), M-WELDER for OP-WELD (2).
                foreach (var (row, code, resource) in new[] { (0, "OP-CUT", "M-SAW"), (1, "OP-WELD", "M-WELDER") })
                {
                    shown.SetValue("U_RtgCode", row, "RTG-1");
                    shown.SetValue("U_RtgOprCode", row, row + 1);
                    shown.SetValue("U_OprCode", row, code);
                    resources.InsertRecord(resources.Size);
                    resources.SetValue("U_RtgCode", row, "RTG-1");
                    resources.SetValue("U_RtgOprCode", row, (row + 1).ToString());
                    resources.SetValue("U_OprCode", row, code);
                    resources.SetValue("U_RscCode", row, resource);
                }

                // A press on the grid with a row argument clicks that row; row 1 is the second
                // operation, OP-WELD.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "OprGrd", "1" } });

                var listed = form.DataSources.DataTables.Item("OprRscGrdDT");
                // Only that operation's resource is listed; M-SAW, which belongs to routing
                // operation 1, is left out.
                Assert.Equal(1, listed.Rows.Count);
                Assert.Equal("M-WELDER", listed.GetValue("U_RscCode", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
