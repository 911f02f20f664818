// The client's inventory counting (form type 1474000001) and inventory posting (1474000006) screens, opened from the
// client's menu: an item picked in a counting line gets its default revision,
// kept with the counting; an added posting gives the batches their additional batch details, and so does an opening
// balance (1474000005) the batch it is added with (given on the batch numbers screen, 41).
using System.Threading;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Data seeds a plain item A1, a batched B1 and a serial S1 linked to the serial template SN1,
    /// plus default revisions for A1 and B1. TwoLines opens a screen from its menu, adds two rows
    /// and types the item, warehouse 01 and a quantity of 1 on each. It then waits a fixed time for
    /// the revision thread. Each test adds the form with button 1 and reads the resulting rows; the
    /// opening balance test also answers the batch numbers screen first.
    /// </summary>
    public class InventoryCountingScreensTests
    {
        private static Company Data(string database)
        {
            // INC1 and IQR1 get the install's user fields; the counting test reads U_Revision and
            // U_RevisionName from INC1.
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "INC1", "IQR1" }, "ItemDetails", "AdditionalBatchDetails", "SerialTemplate");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\", \"ManSerNum\") VALUES ('A1', 'Plain', 'N', 'N'), ('B1', 'Batched', 'Y', 'N'), ('S1', 'Serial', 'N', 'Y')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OSTM\" (\"Code\", \"Name\", \"U_DistTempl\", \"U_DistCntr\", \"U_MnfTempl\", \"U_LotTempl\") VALUES ('SN1', 'SN1', 'SN-%Counter%', 0, 'M', 'L')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_SrlTmpl\") VALUES ('A1', 'A1', 'A1', NULL), ('B1', 'B1', 'B1', NULL), ('S1', 'S1', 'S1', 'SN1')");
            // Only A1 and B1 get revisions, both marked default, which is what the counting
            // assertion expects.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_Default\") VALUES ('A1', 1, 'R1', 'First', 'ACT', 'Y'), ('B1', 1, 'RB', 'Batch', 'ACT', 'Y')");
            return company;
        }

        /// <summary>Two lines typed on the screen opened from its menu: item, warehouse 01 and quantity each.</summary>
        private static string TwoLines(ClientUser user, string menu, string type, string matrix, string quantity, string first, string second)
        {
            user.Do("menu", menu);
            string form = user.Form(type).UniqueID;
            string[] items = { first, second };
            // The rows are 1-based on the screen, while items is 0-based, hence items[row - 1].
            for (int row = 1; row <= 2; row++)
            {
                user.Do("rclick", form, matrix);
                user.Do("menu", "1292");
                // Column 1470000001 takes the item through its list; the quantity column is chosen
                // by the caller: 1470000013 for counting, 1470000011 for posting and opening
                // balance.
                user.Do("choose", form, matrix, "1470000001", row.ToString(), items[row - 1]);
                user.Do("cell", form, matrix, "WhsCode", row.ToString(), "01");
                user.Do("cell", form, matrix, quantity, row.ToString(), "1");
            }
            // The add-on fills a picked item's revision from a thread of its own.
            Thread.Sleep(1500);
            // The form's unique id is returned for the caller's later button press.
            return form;
        }

        [Fact]
        public void AnItemPickedInACountingLineGetsItsDefaultRevision()
        {
            Company company = Data("sbo_test_clientscreens_invcount");
            var user = new ClientUser();
            string form = TwoLines(user, "INVENTORY_COUNTING", "1474000001", "1470000021", "1470000013", "A1", "B1");

            user.Do("press", form, "1");

            // Ordered by LineNum, A1's row comes before B1's, and each row carries its item's
            // default revision.
            Assert.Equal("A1 R1 First | B1 RB Batch", ClientUser.Rows(company, "SELECT \"ItemCode\", \"U_Revision\", \"U_RevisionName\" FROM \"INC1\" ORDER BY \"LineNum\""));
        }

        [Fact]
        public void AnAddedPostingGivesTheBatchesTheirAdditionalBatchDetails()
        {
            Company company = Data("sbo_test_clientscreens_invpost");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Batch LOT-1 of B1 exists before the posting is made.
            rs.DoQuery("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'B1', 1, 'LOT-1')");
            var user = new ClientUser();
            string form = TwoLines(user, "INVENTORY_POSTING", "1474000006", "1470000022", "1470000011", "A1", "B1");

            user.Do("press", form, "1");

            // A single posting is stored in OIQR.
            Assert.Equal("1", ClientUser.Rows(company, "SELECT COUNT(*) FROM \"OIQR\""));
            // Only B1 is batch managed, so @DORBEFEN_OABT holds one row: the existing LOT-1 with
            // system number 1.
            Assert.Equal("B1 1 LOT-1", ClientUser.Rows(company, "SELECT \"U_ItemCode\", \"U_SysNumber\", \"U_DistNumber\" FROM \"@DORBEFEN_OABT\""));
        }

        [Fact]
        public void ABatchGivenOnAnOpeningBalanceGetsItsAdditionalBatchDetails()
        {
            Company company = Data("sbo_test_clientscreens_invopen");
            // Only this test adds warehouse 01 to OWHS.
            ClientUser.Rows(company, "INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01')");
            var user = new ClientUser();
            string form = TwoLines(user, "INVENTORY_OPENING_BALANCE", "1474000005", "1470000014", "1470000011", "A1", "B1");
            // Adding the opening balance opens the batch numbers screen, 41, for B1's line.
            user.Do("press", form, "1");
            user.Do("cell", "41", "3", "2", "1", "OB-1");
            // Batch OB-1 takes the line's quantity of 1.
            user.Do("cell", "41", "3", "5", "1", "1");
            user.Do("press", "41", "1");

            user.Do("press", "41", "1");

            Assert.Equal("1", ClientUser.Rows(company, "SELECT COUNT(*) FROM \"OIQI\""));
            // The batch typed on screen 41, OB-1, gets its additional details row with system
            // number 1.
            Assert.Equal("B1 1 OB-1", ClientUser.Rows(company, "SELECT \"U_ItemCode\", \"U_SysNumber\", \"U_DistNumber\" FROM \"@DORBEFEN_OABT\""));
        }
    }
}
