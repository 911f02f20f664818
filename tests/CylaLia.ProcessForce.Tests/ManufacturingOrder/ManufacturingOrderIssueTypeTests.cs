/*
 * Drives the order screen as a user through ClientUser, on a fresh database per test seeded by SQL
 * with a released order. Each test opens the DORBEFEN_6 form, finds order 1 through menu 1281 and
 * edits cells. It then presses 1 to update and reads the saved values back with ClientUser.Rows.
 * The finally block closes the form and disconnects whether or not an assertion failed.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order screen (menu DORBEFEN_6) offers the issue types of its item lines and the rates and
    /// issue types of its resource grid: an item line made manual and a resource line's run rate and issue type chosen
    /// are saved with the order, the line's also when the order's quantity is changed after it.
    /// </summary>
    public class ManufacturingOrderIssueTypeTests
    {
        [Fact]
        public void AnItemLinesIssueTypeAndAResourceLinesRateAndIssueTypeChosenAreSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_issuetype", "ManufacturingOrder", "BillOfMaterials", "Resources");
            // The item line starts as B, and the SAW resource line starts with run rate FM and
            // issue type M, so every value the test expects differs from the seeded one.
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"") VALUES ('B', 'B', 'FG', 'R1');
                INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_Revision"", ""U_BOMCode"", ""U_Quantity"", ""U_Status"") VALUES (1, 1, 'FG', 'R1', 'B', 5, 'RL');
                INSERT INTO ""@DORBEFEN_MOR3"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_ItemCode"", ""U_Quantity"", ""U_IssueType"") VALUES (1, 1, 1, 'RM', 2, 'B');
                INSERT INTO ""@DORBEFEN_MOR12"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_OprSequence"", ""U_Status"") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 10, 'NS');
                INSERT INTO ""@DORBEFEN_MOR16"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_OprCode"", ""U_RscCode"", ""U_Active"", ""U_RunRate"", ""U_IssueType"") VALUES (1, 1, 1, 'RTG', 1, 1, 'CUT', 'SAW', 'Y', 'FM', 'M')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_6");
            try
            {
                user.Do("menu", "1281", form);
                user.Do("set", form, "docEntry", "1");
                user.Do("press", form, "1");
                user.Do("press", form, "tab_2");
                // Matrix rows are addressed from 1 here, while the OprRscGrd grid below is
                // addressed from 0.
                user.Do("cell", form, "Items", "issueType", "1", "M");
                user.Do("press", form, "tab_6");
                // Pressing the operation's row fills OprRscGrd with that operation's resource
                // lines, so the grid has a row 0 to edit.
                user.Do("press", form, "Operation", "1");
                user.Do("cell", form, "OprRscGrd", "U_RunRate", "0", "MPP");
                user.Do("cell", form, "OprRscGrd", "U_IssueType", "0", "B");
                user.Do("press", form, "1");

                // Rows joins rows with ' | ' and columns with a space, as the expected strings
                // show: the item line's M, then SAW's MPP and B.
                Assert.Equal("M | MPP B", ClientUser.Rows(company, @"SELECT ""U_IssueType"" FROM ""@DORBEFEN_MOR3"" UNION ALL SELECT ""U_RunRate"" || ' ' || ""U_IssueType"" FROM ""@DORBEFEN_MOR16"" WHERE ""U_RscCode"" = 'SAW'"));
            }
            finally
            {
                user.Application.Forms.Item(form).Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void AnItemLinesIssueTypeTypedBeforeTheQuantityIsChangedIsSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_issuetype_quantity", "ManufacturingOrder", "BillOfMaterials");
            // Bill B is for a quantity of 1, the item line needs 2, and the order starts at a
            // quantity of 5.
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Quantity"") VALUES ('B', 'B', 'FG', 1);
                INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_BOMCode"", ""U_Quantity"", ""U_Status"") VALUES (1, 1, 'FG', 'B', 5, 'RL');
                INSERT INTO ""@DORBEFEN_MOR3"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_ItemCode"", ""U_Quantity"", ""U_IssueType"") VALUES (1, 1, 1, 'RM', 2, 'B')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_6");
            try
            {
                user.Do("menu", "1281", form);
                user.Do("set", form, "docEntry", "1");
                user.Do("press", form, "1");
                user.Do("cell", form, "Items", "issueType", "1", "M");
                // The quantity changes from 5 to 10 after the issue type is typed. The line's
                // planned quantity becomes 2 per bill unit of 1 times 10, which is 20, and the
                // typed M must survive that recalculation.
                user.Do("set", form, "Quantity", "10");
                user.Do("press", form, "1");

                // The cast to INT prints the planned quantity as 20.
                Assert.Equal("M 20", ClientUser.Rows(company, @"SELECT ""U_IssueType"", CAST(""U_PlannedQty"" AS INT) FROM ""@DORBEFEN_MOR3"""));
            }
            finally
            {
                user.Application.Forms.Item(form).Close();
                company.Disconnect();
            }
        }
    }
}
