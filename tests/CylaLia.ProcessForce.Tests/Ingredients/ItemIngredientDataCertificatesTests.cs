// The item ingredient data screen's certificates (@DORBEFEN_IID5): a certificate typed in the grid of a class row is
// saved with its item's data and shown again when it is found; a new record added after one was shown takes none of it.
using System.Linq;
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
    public class ItemIngredientDataCertificatesTests
    {
        [Fact]
        public void EachItemKeepsAndShowsOnlyTheCertificateTypedForIt()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_iidcerts", "Ingredients.ItemMasterIngredientData", "IngredientClassification");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Two partners, three items and two classifications, so each pass of the loop
                // below works with its own item, class and partner.
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('V1', 'One'), ('V2', 'Two');" +
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('A1', 'One'), ('A2', 'Two'), ('A3', 'Three');" +
                    "INSERT INTO \"@DORBEFEN_OICS\" (\"Code\", \"Name\", \"U_Code\") VALUES ('CLS1', 'CLS1', 'CLS1'), ('CLS2', 'CLS2', 'CLS2')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIID").LoadForm();
                // Turns a line such as "choose F tbxItmCde A1" into a Commands.Run call: the first
                // word is the command and the rest are its arguments, with each F replaced by the
                // form's UniqueID.
                System.Action<string> act = line => run.Invoke(null, new object[] { application, line.Split(' ')[0], line.Split(' ').Skip(1).Select(w => w == "F" ? form.UniqueID : w).ToList() });
                Gui.DataTable certs = form.DataSources.DataTables.Item("dtCerts");

                // For A1 and then A2: add mode (menu 1282), pick the item, open the certificate
                // folder, add a class row (right click, then menu 1292), pick the class, select
                // matrix row 1, pick a partner and type a certificate code in grid row 0, add with
                // button 1, then find the item again (menu 1281 and button 1) and select the class
                // row so that its certificates are shown.
                foreach (string n in new[] { "1", "2" })
                    foreach (string line in new[] { "menu 1282", "choose F tbxItmCde A" + n, "press F tabCert", "rclick F mtxClass", "menu 1292",
                        "choose F mtxClass colClsCde 1 CLS" + n, "press F mtxClass 1", "choose F grdCerts colBpCode 0 V" + n, "cell F grdCerts colCerCode 0 C-" + n,
                        "press F 1", "menu 1281", "set F tbxItmCde A" + n, "press F 1", "press F mtxClass 1" })
                        act(line);

                // After the loop the form shows A2 found again, and its grid holds only A2's
                // certificate, with nothing of A1's.
                Assert.Equal("V2 C-2", certs.GetValue("colBpCode", 0) + " " + certs.GetValue("colCerCode", 0));
                // A3 is added right after A2's certificate was shown, with no certificate typed
                // for it.
                foreach (string line in new[] { "menu 1282", "choose F tbxItmCde A3", "press F 1" })
                    act(line);
                // Joins each saved certificate to its header's item and lists them as "item
                // number", ordered by item code.
                rs.DoQuery("SELECT string_agg(H.\"U_ItemCode\" || ' ' || L.\"U_CertNum\", ',' ORDER BY H.\"U_ItemCode\") FROM \"@DORBEFEN_IID5\" L JOIN \"@DORBEFEN_OIID\" H ON H.\"Code\" = L.\"Code\"");
                // A3 has no row, so adding it saved none of the certificate that was on screen.
                Assert.Equal("A1 C-1,A2 C-2", rs.Fields.Item(0).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void DeletingASavedCertificateRemovesIt()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_iidcertdel", "Ingredients.ItemMasterIngredientData", "IngredientClassification");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('V1', 'One');" +
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('A1', 'One');" +
                    "INSERT INTO \"@DORBEFEN_OICS\" (\"Code\", \"Name\", \"U_Code\") VALUES ('CLS1', 'CLS1', 'CLS1')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIID").LoadForm();
                System.Action<string> act = line => run.Invoke(null, new object[] { application, line.Split(' ')[0], line.Split(' ').Skip(1).Select(w => w == "F" ? form.UniqueID : w).ToList() });

                // The same add-then-find steps for A1 with certificate C-1, followed by a right
                // click on grid row 0, the grid's delete entry, and button 1 to save the removal.
                foreach (string line in new[] { "menu 1282", "choose F tbxItmCde A1", "press F tabCert", "rclick F mtxClass", "menu 1292",
                    "choose F mtxClass colClsCde 1 CLS1", "press F mtxClass 1", "choose F grdCerts colBpCode 0 V1", "cell F grdCerts colCerCode 0 C-1", "press F 1",
                    "menu 1281", "set F tbxItmCde A1", "press F 1", "press F mtxClass 1", "rclick F grdCerts colBpCode 0", "menu DORBEFEN_ItmIgdData|grdCerts|del", "press F 1" })
                    act(line);

                rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_IID5\"");
                // No certificate row is left in the table after the update.
                Assert.Equal(0, System.Convert.ToInt32(rs.Fields.Item(0).Value));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
