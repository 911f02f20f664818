// The item ingredient data screen's certificate grid: a partner picked in its partner column (CFL_CERT_BP_CODE
// on colBpCode) fills the certificate's partner code and name.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Ingredients
{
    public class ItemIngredientDataCertificatePartnerPickTests
    {
        [Fact]
        public void APickedPartnerFillsTheCertificate()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_iidcert", "Ingredients.ItemMasterIngredientData");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The partner the pick names; its CardName is what the name column should receive.
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('V-SUP', 'Supplier')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIID").LoadForm();
                Gui.DataTable certs = form.DataSources.DataTables.Item("dtCerts");
                // Adds the empty row 0 that the pick then fills.
                certs.Rows.Add();
                // Calls the UI library's non-public Commands.Run through reflection to make a
                // choose-from-list pick of V-SUP in row 0 of the grid's colBpCode column, as a
                // user's pick would.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "grdCerts", "colBpCode", "0", "V-SUP" } });

                Assert.Equal("V-SUP", certs.GetValue("colBpCode", 0));
                // The name is not passed with the pick; it has to come from the partner's OCRD
                // row.
                Assert.Equal("Supplier", certs.GetValue("colBpName", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
