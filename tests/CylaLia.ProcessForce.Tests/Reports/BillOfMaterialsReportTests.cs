// The bill of materials report on a database of its own with the procedures the install makes: OK on its selection
// criteria screen (DORBEFEN_BOMREPCR) opens the report (DORBEFEN_BOMREP) with the bills the filters keep, the depth
// picked lists their trees down to that depth, Expand lists their whole trees (a component with a bill of its own at the
// next depth under it), and closing the report drops its table; the procedure's filters keep the bills by item range,
// revision status and the item properties' condition.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Database.Actions;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Reports
{
    public class BillOfMaterialsReportTests
    {
        /// <summary>
        /// Builds a fresh database with the bill of materials and item detail objects and installs
        /// the tree report procedures. It inserts two bills: FG (default revision R1, status ACT,
        /// quantity 2) with components SA x4 and RM1 x6, and SA (default revision D1, status ENG,
        /// quantity 1) with RM2 x3. Only SA has QryGroup1 = 'Y'. The recordset is returned so
        /// callers query the same company.
        /// </summary>
        private static Recordset TwoLevelBill(string database)
        {
            Company company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails");
            new CreateBomTreeReportProcedures().Run();
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"QryGroup1\") VALUES ('FG', 'Cake', 'N'), ('SA', 'Dough', 'Y'), ('RM1', 'Flour', 'N'), ('RM2', 'Water', 'N'); " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('FG', 'FG', 'FG'), ('SA', 'SA', 'SA'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Status\", \"U_Default\") VALUES ('FG', 1, 'R1', 'ACT', 'Y'), ('SA', 1, 'D1', 'ENG', 'Y'); " +
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('1', '1', 'FG', 'R1', 2), ('2', '2', 'SA', 'D1', 1); " +
                "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_Sequence\", \"U_ItemCode\", \"U_Quantity\") VALUES ('1', 1, 1, 'SA', 4), ('1', 2, 2, 'RM1', 6), ('2', 1, 1, 'RM2', 3)");
            return rs;
        }

        [Fact]
        public void OkListsTheBillsAndExpandShowsTheirTrees()
        {
            Recordset rs = TwoLevelBill("sbo_test_reports_bomtree");
            var user = new ClientUser();
            Gui.Application application = user.Application;

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_BOMREPCR").LoadForm();
            user.Do("press", criteria.UniqueID, "btn_Ok");
            Gui.Form report = application.Forms.ActiveForm;
            Gui.DataTable rows = report.DataSources.DataTables.Item("bindedData");
            string Tree()
            {
                var tree = new List<string>();
                for (int i = 0; i < rows.Rows.Count; i++)
                    tree.Add(rows.GetValue("view_key", i) + " " + rows.GetValue("Tbl_ItemType", i) + " " + ((string)rows.GetValue("ItemCode", i)).Trim('\u001C', ' ') + " " + rows.GetValue("Quantity_calc", i));
                return string.Join(", ", tree);
            }
            Assert.Equal("DORBEFEN_BOMREP", report.TypeEx);
            // With the depth the report opens at, only the header rows (HR) of the two bills show,
            // keyed 00001 and 00002.
            Assert.Equal("00001 HR FG 2.000000, 00002 HR SA 1.000000", Tree());

            user.Do("set", report.UniqueID, "DepthCbx", "2");
            // Depth 2 adds each bill's component lines (IT) under keys extended by a five-digit
            // sequence; for example, 00001.00002 is RM1 as FG's second line.
            Assert.Equal("00001 HR FG 2.000000, 00001.00001 IT SA 4.000000, 00001.00002 IT RM1 6.000000, 00002 HR SA 1.000000, 00002.00001 IT RM2 3.000000", Tree());

            user.Do("press", report.UniqueID, "ExpanBtn");
            // Expand also opens SA inside FG. Its RM2 line appears at 00001.00001.00001 with
            // quantity 12, which is SA's 4 times RM2's 3.
            Assert.Equal("00001 HR FG 2.000000, 00001.00001 IT SA 4.000000, 00001.00001.00001 IT RM2 12.000000, 00001.00002 IT RM1 6.000000, " +
                "00002 HR SA 1.000000, 00002.00001 IT RM2 3.000000", Tree());

            user.Do("press", report.UniqueID, "BackBtn");
            // The count covers every matching table in the database, so any table left after Back
            // fails the test.
            rs.DoQuery("SELECT COUNT(*) FROM pg_tables WHERE tablename LIKE 'DORBEFEN_BOM_TREE_%'");
            Assert.Equal(0, (int)rs.Fields.Item(0).Value);
        }

        [Fact]
        public void TheFiltersKeepTheBillsByItemRangeRevisionStatusAndItemProperties()
        {
            Recordset rs = TwoLevelBill("sbo_test_reports_bomtreefilters");
            // Calls the tree procedure with a raw argument list. It reads the result table's name
            // from the first column the call returns, then lists that table's depth-1 item codes
            // in view_key order, space separated.
            string Bills(string arguments)
            {
                rs.DoQuery("CALL \"DORBEFEN_REP_BOM_TREE_PROC\" (" + arguments + ")");
                rs.DoQuery("SELECT STRING_AGG(\"ItemCode\", ' ' ORDER BY \"view_key\") FROM \"" + rs.Fields.Item(0).Value + "\" WHERE \"depth\" = 1");
                return rs.Fields.Item(0).Value;
            }
            // FG sorts before G, so only SA lies inside the item range G to Z.
            Assert.Equal("SA", Bills("1, 'G', 1, 'Z', 0, 'All', 0, 'All', 0, 'All', 0, 'All', ''"));
            // Status ACT with 'Y' in the next pair keeps FG, whose default revision R1 is ACT.
            // SA's default revision D1 is ENG and is dropped.
            Assert.Equal("FG", Bills("0, '', 0, '', 0, 'All', 1, 'ACT', 1, 'Y', 0, 'All', ''"));
            // The last argument is a condition on the item in SQL, with its quotes doubled inside
            // the literal. Only SA has QryGroup1 = 'Y'.
            Assert.Equal("SA", Bills("0, '', 0, '', 0, 'All', 0, 'All', 0, 'All', 0, 'All', '\"QryGroup1\" = n''Y'''"));
        }
    }
}
