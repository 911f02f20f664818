using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test screen (menu DORBEFEN_OQCT): a series picked in its series combo shows that series' next number,
    /// under which the test is added.
    /// </summary>
    public class QualityControlTestSeriesPickTests
    {
        [Fact]
        public void APickedSeriesGivesTheTestItsNextNumber()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_series", "QualityControl.QualityControlTest");
            ClientUser.Rows(company, "INSERT INTO \"NNM1\" (\"Series\", \"SeriesName\", \"ObjectCode\", \"InitialNum\", \"NextNumber\") " +
                "VALUES (900, 'Second', 'DORBEFEN_QCTest', 500, 500)");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_OQCT");
            user.Do("set", form, "SeriesCmb", "900");

            Assert.Equal("500", ((Gui.EditText)user.Form("DORBEFEN_QCTest").Items.Item("SeriesTbx").Specific).Value);
            user.Do("press", form, "1");
            Assert.Equal("500 900", ClientUser.Rows(company, "SELECT \"DocNum\", \"Series\" FROM \"@DORBEFEN_OQCT\""));
            user.Form("DORBEFEN_QCTest").Close();
        }
    }
}
