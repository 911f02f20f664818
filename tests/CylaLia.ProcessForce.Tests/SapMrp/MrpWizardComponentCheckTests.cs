// The client's MRP wizard (form type 65215, opened from the client's menu): it does not open while the general settings name no
// default production order component (the co-product based production orders the recommendations
// make need it); the user is told why.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Npgsql;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class MrpWizardComponentCheckTests
    {
        [Fact]
        public void TheWizardDoesNotOpenWithoutTheDefaultProductionOrderComponent()
        {
            Company company = FreshDatabase.Make("sbo_test_sapmrp_wizard", "Configuration");
            try
            {
                var user = new ClientUser();
                user.Do("menu", "MRP_SELECTION_CRITERIA");

                Assert.Null(user.Form("65215"));

                // With the component set the wizard opens.
                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_sapmrp_wizard"))
                {
                    db.Open();
                    using (var fill = new NpgsqlCommand(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_MrpCoProdItemCode"" = 'COPROD'", db))
                        fill.ExecuteNonQuery();
                }
                user.Do("menu", "MRP_SELECTION_CRITERIA");
                Assert.NotNull(user.Form("65215"));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
