// The client's bin location content list report: when it is opened through its selection criteria
// screen with that screen hidden (FormOpener.HideSelection), the selection screen stays out of sight
// and the report that follows comes without its "back to selection" button.
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tests.API;
using Xunit;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class BinLocationReportOpenedHiddenTests
    {
        [Fact]
        public void TheSelectionOpenedHiddenStaysHiddenAndTheReportComesWithoutItsBackButton()
        {
            var user = new ClientUser();
            FormOpener.HideSelection = true;
            user.Do("menu", "BIN_LOCATION_CONTENT_LIST");
            Assert.False(user.Form("1470000169").Visible);
            Assert.False(FormOpener.HideSelection);

            user.Form("1470000169").Items.Item("1").Click();
            Assert.False(user.Form("1470000164").Items.Item("1470000007").Visible);
        }
    }
}
