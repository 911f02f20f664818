// The client's batch number setup screen (form 41, opened by the Add of a goods receipt PO of a batch managed item): a
// batch number typed into a batch row takes the general settings' default batch status and QC status of the client's
// receipt documents (@DORBEFEN_CONFIG U_SapDfBS "R", released, and U_SapDfQCS), which the batch keeps when the receipt is
// added. On a database of its own.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    public class BatchesSetupDefaultStatusTests
    {
        [Fact]
        public void ATypedBatchNumberTakesTheDefaultStatuses()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_inventory_btchdef", new[] { "OBTN" }, "Configuration");
            ClientUser.Rows(company, "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_SapDfBS\" = 'R', \"U_SapDfQCS\" = 'I'; " +
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ManBtchNum\") VALUES ('BAT20', 'Y'); INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('V20', 'S'); " +
                "INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01')");
            var user = new ClientUser();
            user.Do("menu", "2306");
            user.Do("set", "143", "4", "V20");
            user.Do("rclick", "143", "38");
            user.Do("menu", "1292");
            user.Do("cell", "143", "38", "1", "1", "BAT20");
            user.Do("cell", "143", "38", "11", "1", "4");
            user.Do("cell", "143", "38", "24", "1", "01");
            user.Do("press", "143", "1");
            user.Do("cell", "41", "3", "9", "1", "2");

            user.Do("cell", "41", "3", "2", "1", "B-20-1");

            var batches = (Gui.Matrix)user.Form("41").Items.Item("3").Specific;
            Assert.Equal("0", batches.Columns.Item("9").Cells.Item(1).Specific.Value);
            Assert.Equal("I", batches.Columns.Item("U_QCStatus").Cells.Item(1).Specific.Value);
            user.Do("press", "41", "1");
            user.Do("press", "41", "1");
            Assert.Equal("B-20-1 0 I", ClientUser.Rows(company, "SELECT \"DistNumber\", \"Status\", \"U_QCStatus\" FROM \"OBTN\""));
            company.Disconnect();
        }
    }
}
