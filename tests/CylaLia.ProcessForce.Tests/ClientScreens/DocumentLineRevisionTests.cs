// The revision of a document line on the client's screens, with the install's user fields of the client's document
// rows (RDR1), which every document's rows table has: a revision picked on a goods receipt line is saved with it; an
// item picked on a sales order line gets its default revision from the add-on's worker thread.
using System.Diagnostics;
using System.Threading;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    /// <summary>
    /// Both tests start from Data's seeded database, drive a document screen through ClientUser's
    /// menu, cell and choose commands, add it with button 1, and compare the saved row of its rows
    /// table with ClientUser.Rows' text. The receipt test checks that an explicitly chosen revision
    /// is stored. The order test checks that a revision nobody chose is filled in on its own, so it
    /// waits for that value before adding.
    /// </summary>
    public class DocumentLineRevisionTests
    {
        /// <summary>
        /// Builds the shared data: customer C1, warehouse 01, and item A1 with revisions R1 and R2,
        /// kept both in the item details rows and in the revision table.
        /// </summary>
        private static Company Data(string database)
        {
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "ORDR", "RDR1", "OADP" }, "ItemDetails");
            // R1 is the only default ('Y'), so R2 being saved proves the user's pick wins, while
            // R1 appearing unasked proves the default was applied.
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('C1', 'C'); INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01'); " +
                "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A1'); INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('A1', 'A1', 'A1'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_Default\") VALUES ('A1', 1, 'R1', 'First', 'ACT', 'Y'), ('A1', 2, 'R2', 'Second', 'ACT', 'N'); " +
                "INSERT INTO \"@DORBEFEN_OIRV\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Code\", \"U_Description\", \"U_Status\") VALUES ('A1##R1', 'A1##R1', 'A1', 'R1', 'First', 'ACT'), ('A1##R2', 'A1##R2', 'A1', 'R2', 'Second', 'ACT')");
            return company;
        }

        [Fact]
        public void ARevisionPickedOnAGoodsReceiptLineIsSaved()
        {
            Company company = Data("sbo_test_clientscreens_docrev_receipt");
            var user = new ClientUser();
            user.Do("menu", "3078");
            // The unique id of the open form of type 721 is what every later command on the
            // receipt addresses.
            string receipt = user.Form("721").UniqueID;
            user.Do("rclick", receipt, "13");
            user.Do("menu", "1292");
            // Fills row 1 with item A1 in column 1, 2 in column 9 and warehouse 01 in column 15.
            foreach (var cell in new[] { new[] { "1", "A1" }, new[] { "9", "2" }, new[] { "15", "01" } })
                user.Do("cell", receipt, "13", cell[0], "1", cell[1]);
            // The chosen value is the revision row's Code, item and revision joined by ##, as
            // seeded in @DORBEFEN_OIRV.
            user.Do("choose", receipt, "13", "U_Revision", "1", "A1##R2");
            user.Do("press", receipt, "1");

            // IGN1 holds the receipt's rows; its single row must carry R2 together with its
            // description Second.
            Assert.Equal("A1 R2 Second", ClientUser.Rows(company, "SELECT \"ItemCode\", \"U_Revision\", \"U_RevisionName\" FROM \"IGN1\""));
            company.Disconnect();
        }

        [Fact]
        public void AnItemPickedOnASalesOrderLineGetsItsDefaultRevision()
        {
            Company company = Data("sbo_test_clientscreens_docrev_order");
            var user = new ClientUser();
            user.Do("menu", "2050");
            string order = user.Form("139").UniqueID;
            // Customer C1 goes into field 4 before any line is added.
            user.Do("set", order, "4", "C1");
            user.Do("rclick", order, "38");
            user.Do("menu", "1292");
            user.Do("choose", order, "38", "1", "1", "A1");
            // The revision is filled by the handler's worker thread.
            var line = (SAPbouiCOM.Matrix)user.Form("139").Items.Item("38").Specific;
            // Polls the revision cell every 50 ms for up to 5000 ms; if it stays empty the loop
            // just ends, and the row assertion below fails.
            for (var watch = Stopwatch.StartNew(); ((SAPbouiCOM.EditText)line.GetCellSpecific("U_Revision", 1)).Value == string.Empty && watch.ElapsedMilliseconds < 5000;) Thread.Sleep(50);
            user.Do("cell", order, "38", "11", "1", "2");
            user.Do("cell", order, "38", "24", "1", "01");
            user.Do("press", order, "1");

            // The row holds R1 and First although no revision was chosen: it is the default seeded
            // in Data.
            Assert.Equal("A1 R1 First", ClientUser.Rows(company, "SELECT \"ItemCode\", \"U_Revision\", \"U_RevisionName\" FROM \"RDR1\""));
            company.Disconnect();
        }
    }
}
