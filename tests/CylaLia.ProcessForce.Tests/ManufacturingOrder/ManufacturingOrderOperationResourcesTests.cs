// The manufacturing order screen (menu DORBEFEN_6): pressing an operation's row (its row number column, noCol) selects
// it and shows the resource lines of that operation in the resource grid (an empty line after them to enter the
// next one); an inactive resource line is locked, a machine's machine code stays locked and its times are editable.
// On a started order a resource line with a receipted quantity (its time recordings) keeps its resource locked, and
// with an actual quantity on the order the issue type column is locked.
// An entry row is no line of the order saved: an order updated keeps only its resource lines, and the grid offers its
// entry row again.
// An order found (the screen back in OK mode) has its relation flag set by whether the relations table names it.
// On a new order filled from its item's bill, each press of an operation row shows that operation's resource lines.
// A resource typed into an operation's entry row is saved with the operation's next resource number and the
// resource's own type.
using System.Collections.Generic;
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
    /// Every test makes its own database and opens the DORBEFEN_6 screen. Some tests start the UI
    /// add-on inside the test process and send events through the nonpublic static
    /// SAPbouiCOM.Commands.Run, reached by reflection. The others use ClientUser.Do, which takes
    /// the same verbs ("press", "set", "cell").
    /// </summary>
    public class ManufacturingOrderOperationResourcesTests
    {
        [Fact]
        public void PressingAnOperationRowShowsItsResourcesAndLocksTheInactiveOnes()
        {
            // Order 1 has two operations, CUT (routing operation 1) and PACK (2). CUT owns the
            // active resource SAW and the inactive OLDSAW, both of type M. PACK owns the active
            // PACKER of type L.
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_oprrsc", "ManufacturingOrder", "Resources");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 5, 'RL'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_Status\") VALUES " +
                "(1, 1, 1, 'RTG', 1, 'CUT', 10, 'NS'), (1, 2, 2, 'RTG', 2, 'PACK', 20, 'NS'); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RscType\", \"U_Active\", \"U_RunTime\") VALUES " +
                "(1, 1, 1, 'RTG', 1, 'CUT', 'SAW', 'M', 'Y', 2), (1, 2, 2, 'RTG', 1, 'CUT', 'OLDSAW', 'M', 'N', 3), (1, 3, 3, 'RTG', 2, 'PACK', 'PACKER', 'L', 'Y', 1)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            // ConnectionHolder.Application gets the live application before the UI assembly is
            // loaded and the two register calls run.
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Run is static, so it is later invoked with a null target. Its arguments are the
            // application, a verb and a list holding the form's UniqueID followed by the verb's
            // operands.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            // Menu 1281, docEntry 1 and a click on item 1 load order 1 into the form. The
            // assertions below depend on that order's lines, and they read the grid on tab_6.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            form.Items.Item("tab_6").Click();
            try
            {
                Gui.DataTable resources = form.DataSources.DataTables.Item("OprRscGrdDT");
                var grid = (Gui.Grid)form.Items.Item("OprRscGrd").Specific;
                // CommonSetting addresses cells by 1-based row and column, so each zero-based
                // column position is stored plus one. A column not found keeps its start value.
                int runTime = grid.Columns.Count, machineCode = 0, resource = 0;
                for (int i = 0; i < grid.Columns.Count; i++)
                {
                    string uid = grid.Columns.Item(i).UniqueID;
                    if (uid == "U_RunTime") runTime = i + 1;
                    if (uid == "U_MachineCode") machineCode = i + 1;
                    if (uid == "U_RscCode") resource = i + 1;
                }

                // The press on operation row 1 selects that row and reloads OprRscGrdDT with CUT's
                // resource lines.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "Operation", "1" } });
                Assert.Equal(new[] { 1 }, CylaLia.Core.UI.Tools.UITools.GetSelectedRowsFromMatrix((Gui.Matrix)form.Items.Item("Operation").Specific));
                // CUT's two lines come first and an empty entry row follows, giving "SAW OLDSAW "
                // with a trailing space. If the entry row were missing, the "-" would make the
                // comparison fail.
                Assert.Equal("SAW OLDSAW ", string.Join(" ", resources.GetValue("U_RscCode", 0), resources.GetValue("U_RscCode", 1), resources.Rows.Count > 2 ? resources.GetValue("U_RscCode", 2) : "-"));
                // Grid row 1 is SAW: its run time stays editable while its machine code is locked.
                Assert.True(grid.CommonSetting.GetCellEditable(1, runTime));
                Assert.False(grid.CommonSetting.GetCellEditable(1, machineCode));
                // Row 2 is OLDSAW, which is inactive, so its resource is locked. Row 3 is the
                // entry row, whose resource can be typed.
                Assert.False(grid.CommonSetting.GetCellEditable(2, resource));
                Assert.True(grid.CommonSetting.GetCellEditable(3, resource));

                // After switching to PACK, the table holds only PACKER and its entry row. CUT's
                // lines must not linger.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "Operation", "2" } });
                Assert.Equal("PACKER", resources.GetValue("U_RscCode", 0));
                Assert.Equal(2, resources.Rows.Count);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void TheEntryRowsOfTheResourceGridAreNoLinesOfTheOrderSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_rscentry", "ManufacturingOrder", "BillOfMaterials", "Resources");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // This database also holds bill B for FG at revision R1, and order 1 points at that
            // bill. CUT has SAW and PACK has PACKER, each on its own routing operation.
            rs.DoQuery(
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B', 'B', 'FG', 'R1'); " +
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_BOMCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 'R1', 'B', 5, 'RL'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_Status\") VALUES " +
                "(1, 1, 1, 'RTG', 1, 'CUT', 10, 'NS'), (1, 2, 2, 'RTG', 2, 'PACK', 20, 'NS'); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_Active\") VALUES " +
                "(1, 1, 1, 'RTG', 1, 'CUT', 'SAW', 'Y'), (1, 2, 2, 'RTG', 2, 'PACK', 'PACKER', 'Y')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            form.Items.Item("tab_6").Click();
            try
            {
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "Operation", "1" } });
                // Setting remBox gives the order a change, so the following click on item 1 saves
                // it while CUT's grid still shows its entry row.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "remBox", "changed" } });
                form.Items.Item("1").Click();
                // string_agg joins each saved line's number and resource in LineId order. The
                // entry row shown in the grid must not appear as a third line.
                rs.DoQuery("SELECT string_agg(concat_ws(' ', \"U_LineNum\", \"U_RscCode\"), '|' ORDER BY \"LineId\") FROM \"@DORBEFEN_MOR16\"");
                Assert.Equal("1 SAW|2 PACKER", rs.Fields.Item(0).Value);

                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "Operation", "2" } });
                Gui.DataTable resources = form.DataSources.DataTables.Item("OprRscGrdDT");
                // After the save, pressing PACK shows PACKER followed by an empty entry row, which
                // yields "PACKER|".
                Assert.Equal("PACKER|", resources.GetValue("U_RscCode", 0) + "|" + resources.GetValue("U_RscCode", 1));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void EachPressOfAnOperationRowOfANewOrderShowsItsResources()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_oprpress", "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "Resources");
            // The order is not seeded here. Choosing FG fills it from bill 1, whose default
            // routing RTG has CUT with SAW and PACK with PACKER.
            ClientUser.Rows(company, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('FG', 'Cake');
                INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('FG', 'FG', 'FG');
                INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Default"", ""U_Status"") VALUES ('FG', 1, 'code00', 'Y', 'ACT');
                INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', '1', 'FG', 'code00', 1);
                INSERT INTO ""@DORBEFEN_BOM11"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_IsDefault"") VALUES ('1', 1, 'RTG', 'Y');
                INSERT INTO ""@DORBEFEN_BOM12"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_OprCode"", ""U_RtgOprCode"") VALUES ('1', 1, 'RTG', 'CUT', 1), ('1', 2, 'RTG', 'PACK', 2);
                INSERT INTO ""@DORBEFEN_BOM16"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_OprCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"") VALUES ('1', 1, 'RTG', 'CUT', 1, 1, 'SAW'), ('1', 2, 'RTG', 'PACK', 2, 1, 'PACKER')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_6");
            try
            {
                user.Do("choose", form, "11", "FG");
                user.Do("press", form, "tab_6");
                Gui.DataTable resources = user.Application.Forms.Item(form).DataSources.DataTables.Item("OprRscGrdDT");
                var shown = new List<string>();
                // Going back to row 1 after row 2 checks that a repeated press reloads CUT's
                // lines, not only a first press.
                foreach (string row in new[] { "1", "2", "1" })
                {
                    user.Do("press", form, "Operation", row);
                    // An empty table records "-", so a press that loaded nothing breaks the
                    // expected text.
                    shown.Add(resources.Rows.Count > 0 ? (string)resources.GetValue("U_RscCode", 0) : "-");
                }
                Assert.Equal("SAW PACKER SAW", string.Join(" ", shown));
            }
            finally
            {
                user.Application.Forms.Item(form).Close();
            }
        }

        [Fact]
        public void AResourceTypedIntoAnOperationsEntryRowTakesItsNextNumberAndItsType()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_rsctyped", "ManufacturingOrder", "BillOfMaterials", "Resources");
            // BAKER exists as a resource of type L. Order 1's CUT has SAW as resource number 1,
            // and PACK has PACKER, also numbered 1 within its own operation.
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscType"", ""U_Activity"") VALUES ('BAKER', 'BAKER', 'BAKER', 'L', 'A');
                INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"") VALUES ('B', 'B', 'FG', 'R1');
                INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Revision"", ""U_BOMCode"", ""U_Quantity"", ""U_Status"") VALUES (1, 1, 'FG', 'R1', 'B', 5, 'RL');
                INSERT INTO ""@DORBEFEN_MOR12"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_Status"") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 'NS'), (1, 2, 2, 'RTG', 2, 'PACK', 'NS');
                INSERT INTO ""@DORBEFEN_MOR16"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_RtgOprRscCode"", ""U_RscCode"", ""U_RscType"", ""U_Active"") VALUES
                (1, 1, 1, 'RTG', 1, 'CUT', 1, 'SAW', 'M', 'Y'), (1, 2, 2, 'RTG', 2, 'PACK', 1, 'PACKER', 'M', 'Y')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_6");
            try
            {
                user.Do("menu", "1281", form);
                user.Do("set", form, "docEntry", "1");
                user.Do("press", form, "1");
                user.Do("press", form, "tab_6");
                user.Do("press", form, "Operation", "1");
                // BAKER is typed into grid row 1 of CUT's grid, which shows only SAW before its
                // entry row.
                user.Do("cell", form, "OprRscGrd", "U_RscCode", "1", "BAKER");
                user.Do("press", form, "1");
                // BAKER is saved under routing operation 1 with type L, copied from the resource
                // record. Its number is 2: the numbering counts only CUT's lines, where SAW holds
                // 1. PACKER's 1 belongs to PACK and does not raise the count.
                Assert.Equal("1 SAW M 1 | 2 PACKER M 1 | 1 BAKER L 2", ClientUser.Rows(company,
                    @"SELECT ""U_RtgOprCode"", ""U_RscCode"", ""U_RscType"", ""U_RtgOprRscCode"" FROM ""@DORBEFEN_MOR16"" ORDER BY ""LineId"""));
            }
            finally
            {
                user.Application.Forms.Item(form).Close();
            }
        }

        [Fact]
        public void OnAStartedOrderAResourceLineWithAReceiptedQuantityKeepsItsResourceLocked()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_rcpt", "ManufacturingOrder", "Resources", "OperationTimeRecordings");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\", \"U_ActualQty\") VALUES (1, 1, 'FG', 5, 'ST', 3); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_Status\") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 10, 'ST'); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RscType\", \"U_Active\") VALUES " +
                "(1, 1, 1, 'RTG', 1, 'CUT', 'SAW', 'M', 'Y'), (1, 2, 2, 'RTG', 1, 'CUT', 'DRILL', 'M', 'Y'); " +
                "INSERT INTO \"@DORBEFEN_OTR1\" (\"DocEntry\", \"LineId\", \"U_BaseEntry\", \"U_BaseLineNum\", \"U_ReceiptedQty\") VALUES (1, 1, 1, 1, 2)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            form.Items.Item("tab_6").Click();
            try
            {
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "Operation", "1" } });
                var grid = (Gui.Grid)form.Items.Item("OprRscGrd").Specific;
                int resource = 0;
                for (int i = 0; i < grid.Columns.Count; i++)
                    if (grid.Columns.Item(i).UniqueID == "U_RscCode") resource = i + 1;
                Assert.Equal("SAW", form.DataSources.DataTables.Item("OprRscGrdDT").GetValue("U_RscCode", 0));
                // SAW has the receipted quantity, so its resource is locked, while DRILL in row 2
                // has none and stays editable.
                Assert.False(grid.CommonSetting.GetCellEditable(1, resource));
                Assert.True(grid.CommonSetting.GetCellEditable(2, resource));
                // With an actual quantity on the order, the whole issue type column is locked, not
                // only single cells.
                Assert.False(grid.Columns.Item("U_IssueType").Editable);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void PressingANewOperationRowUnlocksTheIssueType()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_oprnew", "ManufacturingOrder", "Resources");
            // The order has one operation, CUT, in status NS. A MOR14 line on routing operation 1
            // has U_InTimeCalc set to 'Y'.
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Quantity"", ""U_Status"") VALUES (1, 1, 'FG', 5, 'RL');
                INSERT INTO ""@DORBEFEN_MOR12"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_Status"") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 'NS');
                INSERT INTO ""@DORBEFEN_MOR14"" (""DocEntry"", ""LineId"", ""U_RtgOprCode"", ""U_InTimeCalc"") VALUES (1, 1, 1, 'Y')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_6");
            try
            {
                user.Do("menu", "1281", form);
                user.Do("set", form, "docEntry", "1");
                user.Do("press", form, "1");
                user.Do("press", form, "tab_6");
                // The right-click on operation row 1 gives menu 1292 its row. The press on row 2
                // that follows needs a second row to exist afterwards.
                user.Do("rclick", form, "Operation", "U_OprCode", "1");
                user.Do("menu", "1292", form);
                user.Do("press", form, "Operation", "1");
                user.Do("press", form, "Operation", "2");
                // Pressing the second operation row must leave U_IssueType editable. This order
                // has no actual quantity.
                Assert.True(((Gui.Grid)user.Application.Forms.Item(form).Items.Item("OprRscGrd").Specific).Columns.Item("U_IssueType").Editable);
            }
            finally
            {
                user.Application.Forms.Item(form).Close();
            }
        }

        [Fact]
        public void AnOrderFoundIsFlaggedByWhetherItHasRelations()
        {
            // Relation '1' has order 1 as parent and order 2 as child; order 3 has no relation.
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_morrel", "ManufacturingOrder", "ManufacturingRelations");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 5, 'RL'), (2, 2, 'SEMI', 5, 'RL'), (3, 3, 'OTHER', 1, 'RL'); " +
                "INSERT INTO \"@DORBEFEN_OMAR\" (\"Code\", \"Name\", \"U_ParentDocEntry\", \"U_ChildDocEntry\") VALUES ('1', '1', 1, 2)");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            try
            {
                // The same form finds two orders in turn, so the flag must be set again on each
                // find, not kept from the previous one.
                foreach (string docEntry in new[] { "2", "3" })
                {
                    application.ActivateMenuItem("1281");
                    ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = docEntry;
                    form.Items.Item("1").Click();
                    // Order 2 is named only as a child and must read "Y", while order 3 must read
                    // "N".
                    Assert.Equal(docEntry == "2" ? "Y" : "N", form.DataSources.UserDataSources.Item("morRelDS").Value);
                }
            }
            finally
            {
                form.Close();
            }
        }
    }
}
