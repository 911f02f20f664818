// The client's business partner screen (form type 134, opened from the client's menu): the right click's "supplier
// score card" entry, picked for a partner without a card, opens a new score card prefilled with that partner.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class BusinessPartnerScoreCardMenuTests
    {
        [Fact]
        public void TheScoreCardEntryOpensANewCardOfThePartner()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_bpssc", "SupplierScoreCard", "CylaLia.GarveLio.Database.Tables.SupplierScoreCard", "Configuration", "QualityControl.Complaint", "QualityControl.QualityControlTest");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('S7', 'Steel Seven', 'S')");
                var user = new ClientUser();
                user.Do("menu", "2561");
                string partner = user.Form("134").UniqueID;
                // The screen shows the supplier S7.
                user.Do("set", partner, "5", "S7");
                user.Do("press", partner, "1");

                user.Do("rclick", partner, "5");
                user.Do("menu", "SSCcm", partner);

                Gui.Form card = user.Application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_SupplierSC", card.TypeEx);
                Assert.Equal("S7", ((Gui.EditText)card.Items.Item("bpcEdt").Specific).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
