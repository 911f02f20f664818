// The client's batch number transactions report opened through its selection criteria screen (form type 46) with
// that screen hidden (FormOpener.HideSelection): the selection stays out of sight and the report (45) of the
// batches comes without its Back button.
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class BatchTransactionsReportTests
    {
        [Fact]
        public void TheSelectionOpenedHiddenGivesTheReportWithoutItsBackButton()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_btrep");
            ClientUser.Rows(company, "INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'I1', 1, 'B1')");
            var user = new ClientUser();

            FormOpener.HideSelection = true;
            user.Do("menu", "BATCH_TRANSACTIONS_REPORT");
            Assert.False(user.Form("46").Visible);
            user.Form("46").Items.Item("1").Click();

            Gui.Form report = user.Form("45");
            Assert.False(report.Items.Item("8").Visible);
            Assert.Equal("B1", ((Gui.Matrix)report.Items.Item("3").Specific).Columns.Item("2").Cells.Item(1).Specific.Value);
            company.Disconnect();
        }
    }
}
