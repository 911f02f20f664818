using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test screen (menu DORBEFEN_OQCT): a test found offers its "You can also" entries, and the stock transfer
    /// of the sample size to the QC warehouse opens the batch selector with the stock of the test's batch.
    /// </summary>
    public class QualityControlTestTransferSelectorTests
    {
        [Fact]
        public void TheTransferToTheQcWarehouseOpensTheBatchSelectorWithTheTestsBatch()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_transfer", "QualityControl.QualityControlTest");
            // Batch B1 of the batch item ITEM3 lies in its default warehouse 01 (10); the test of ITEM3 for the QC warehouse names it.
            ClientUser.Rows(company, @"INSERT INTO ""OWHS"" (""WhsCode"") VALUES ('01'), ('QC');
                INSERT INTO ""OITM"" (""ItemCode"", ""ManBtchNum"", ""DfltWH"") VALUES ('ITEM3', 'Y', '01');
                INSERT INTO ""OBTN"" (""AbsEntry"", ""ItemCode"", ""SysNumber"", ""DistNumber"") VALUES (1, 'ITEM3', 1, 'B1');
                INSERT INTO ""OBTQ"" (""AbsEntry"", ""ItemCode"", ""SysNumber"", ""WhsCode"", ""Quantity"") VALUES (1, 'ITEM3', 1, '01', 10);
                INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_WhsCode"", ""U_Remarks"") VALUES (1, 1, 'ITEM3', 'QC', 'Batch test');
                INSERT INTO ""@DORBEFEN_QCT2"" (""DocEntry"", ""LineId"", ""U_QcTestNo"", ""U_Batch"") VALUES (1, 1, 1, 'B1')");
            string series = ClientUser.Rows(company, @"SELECT ""Series"" FROM ""NNM1"" WHERE ""ObjectCode"" = 'DORBEFEN_QCTest'");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_OQCT");
            user.Do("menu", "1281");
            user.Do("set", form, "RmkTbx", "Batch test");
            user.Do("press", form, "1");

            Assert.Equal(9, ((Gui.ButtonCombo)user.Form("DORBEFEN_QCTest").Items.Item("YoCnAlBtn").Specific).ValidValues.Count);
            user.Do("set", form, "SeriesCmb", series);
            user.Do("set", form, "YoCnAlBtn", "ST->QcWhs");

            Gui.DataTable batches = user.Form("DORBEFEN_QCTBatchInvTsr").DataSources.DataTables.Item("BatchDtTb");
            Assert.Equal(1, batches.Rows.Count);
            Assert.Equal("B1 01 QC 10", string.Join(" ", batches.GetValue("Batch", 0), batches.GetValue("SrcWhsCode", 0), batches.GetValue("DesWhsCode", 0), batches.GetValue("AvailQty", 0)));
            company.Disconnect();
        }
    }
}
