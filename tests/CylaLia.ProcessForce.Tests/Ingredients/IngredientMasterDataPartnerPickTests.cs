// The ingredient master data screen's partner lists: CFL_SPEC_BP_CODE on the specification lines' partner
// column and CFL_CERT_BP_CODE on the certificate grid's partner column (whose table now holds the name
// column colBpName the handler and the certificate loader write).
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
    public class IngredientMasterDataPartnerPickTests
    {
        [Fact]
        public void APickedPartnerFillsTheSpecificationLineAndTheCertificate()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_imdbp", "Ingredients");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The only partner: the choose passes its CardCode V-SUP, and the certificate row
                // must take its CardName.
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('V-SUP', 'Supplier')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IgdMasterData").LoadForm();
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_IMD4");
                // One empty record, loaded into the matrix, gives the specification matrix a row 1
                // to pick on.
                lines.Clear();
                lines.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("mtxSpec").Specific).LoadFromDataSource();
                Gui.DataTable certs = form.DataSources.DataTables.Item("dtCerts");
                // Adds row 0 to the certificate grid for the second pick.
                certs.Rows.Add();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // The matrix pick uses one-based row 1 and the grid pick zero-based row 0; both
                // address the partner column by its field name U_BPCode.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "mtxSpec", "U_BPCode", "1", "V-SUP" } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "grdCerts", "U_BPCode", "0", "V-SUP" } });

                Assert.Equal("V-SUP", lines.GetValue("U_BPCode", 0).Trim());
                // Data table values are compared untrimmed, unlike the data source field above.
                Assert.Equal("V-SUP", certs.GetValue("U_BPCode", 0));
                // The name column gets the partner's CardName, Supplier, from the pick.
                Assert.Equal("Supplier", certs.GetValue("colBpName", 0));
            }
            finally
            {
                // Disconnected in finally so a failed assert still closes the Company.
                company.Disconnect();
            }
        }
    }
}
