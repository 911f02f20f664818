/*
 * One test drives the item details screen through ClientUser. It seeds item FG1 with revision
 * code00 holding all three default flags and code01 holding none, then finds FG1. It ticks the
 * three default columns on code01, updates, and reads the stored flags back by SQL.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>The item details screen (menu DORBEFEN_1): a second revision ticked as default, costing default and MRP default
    /// takes those flags from the item's first revision when the item details are updated.</summary>
    public class ItemDetailsRevisionDefaultsTests
    {
        [Fact]
        public void ARevisionTickedAsDefaultTakesTheFlagsFromTheOtherRevision()
        {
            Company company = FreshDatabase.Make("sbo_test_itemdetails_revdflt", "ItemDetails");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"EvalSystem\") VALUES ('FG1', 'Cake', 'S');" +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('FG1', 'FG1', 'FG1');" +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_Code\", \"U_Status\", \"U_Default\", \"U_IsCostingDefault\", \"U_IsMrpDefault\", \"U_ParentItemCode\") " +
                "VALUES ('FG1', 1, 1, 'code00', 'ACT', 'Y', 'Y', 'Y', 'FG1'), ('FG1', 2, 2, 'code01', 'ACT', 'N', 'N', 'N', 'FG1')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_1");
            // Menu 1281, then the item code set and button 1 pressed, finds FG1's record.
            user.Do("menu", "1281");
            user.Do("set", form, "idtItCTbx", "FG1");
            user.Do("press", form, "1");
            foreach (string column in new[] { "revDefCol", "iscDefCol", "revMrpCol" })
            {
                // Matrix row 2 is code01; each of the three default columns is set to Y in turn.
                user.Do("cell", form, "idtRevMtx", column, "2", "Y");
            }
            user.Do("press", form, "1");

            // Expected after the update: code00 has N for all three flags, and code01 has Y for
            // all three.
            Assert.Equal("code00 N N N | code01 Y Y Y", ClientUser.Rows(company, "SELECT \"U_Code\", \"U_Default\", \"U_IsCostingDefault\", \"U_IsMrpDefault\" FROM \"@DORBEFEN_IDT1\" WHERE \"Code\" = 'FG1' ORDER BY \"LineId\""));
            company.Disconnect();
        }
    }
}
