// The client's batch management screen (form type 65271, from its menu): saving it in update mode gives the listed
// batches of the chosen item their additional batch details from the client's batch data (BatchManagmentEventHandler.3).
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class BatchManagementSynchronizationTests
    {
        [Fact]
        public void SavingTheBatchesGivesThemTheirAdditionalBatchDetails()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_btmgmt", "AdditionalBatchDetails");
            ClientUser.Rows(company, "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\", \"MnfSerial\", \"LotNumber\") VALUES (1, 'I1', 1, 'B1', 'S1', 'L1')");
            var user = new ClientUser();

            user.Do("menu", "BATCH_MANAGEMENT");
            user.Do("press", "65271", "35", "1");
            user.Do("cell", "65271", "3", "4", "1", "L2");
            user.Do("press", "65271", "1");

            Assert.Equal("I1 1 B1 S1 L2", ClientUser.Rows(company, "SELECT \"U_ItemCode\", \"U_SysNumber\", \"U_DistNumber\", \"U_SupNumber\", \"U_LotNumber\" FROM \"@DORBEFEN_OABT\""));
            company.Disconnect();
        }
    }
}
