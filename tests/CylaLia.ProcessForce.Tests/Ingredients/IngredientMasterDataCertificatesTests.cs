// The ingredient master data screen's certificates (@DORBEFEN_IMD3): a certificate typed in the grid of a class row
// is saved with its ingredient, a found ingredient's class row shows its own certificate again, and a new ingredient
// added after one was shown takes none of it.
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
    public class IngredientMasterDataCertificatesTests
    {
        [Fact]
        public void EachFoundIngredientShowsTheCertificateTypedForIt()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_imdcerts", "Ingredients", "IngredientClassification");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Two partners and two classes, one of each for ingredient ING1 and one of each
                // for ING2.
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('V1', 'One'), ('V2', 'Two');" +
                    "INSERT INTO \"@DORBEFEN_OICS\" (\"Code\", \"Name\", \"U_Code\") VALUES ('CLS1', 'CLS1', 'CLS1'), ('CLS2', 'CLS2', 'CLS2')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIMD").LoadForm();
                // Splits a line on spaces: the first word is the verb and the rest are its
                // arguments, with F standing for the form's unique ID. Values such as C-1 hold no
                // spaces, which this split relies on.
                System.Action<string> act = line => run.Invoke(null, new object[] { application, line.Split(' ')[0], line.Split(' ').Skip(1).Select(w => w == "F" ? form.UniqueID : w).ToList() });
                // The grid's data table, read after each find to see the certificate shown for the
                // selected class row.
                Gui.DataTable certs = form.DataSources.DataTables.Item("dtCerts");

                // For each ingredient: add mode, type the code, open the certificates tab, and add
                // a class row by right-click and menu 1292. Then pick the class on row 1, select
                // that row, pick the partner and type the number on grid row 0 (grid rows start at
                // 0, matrix rows at 1), and press OK.
                foreach (string n in new[] { "1", "2" })
                    foreach (string line in new[] { "menu 1282", "set F tbxCode ING" + n, "press F tabCer", "rclick F mtxClass", "menu 1292",
                        "choose F mtxClass U_ClassCode 1 CLS" + n, "press F mtxClass 1", "choose F grdCerts U_BPCode 0 V" + n, "cell F grdCerts U_CertNum 0 C-" + n, "press F 1" })
                        act(line);
                foreach (string n in new[] { "1", "2" })
                {
                    // Finds each ingredient and selects its class row, so the grid loads that
                    // row's certificate.
                    foreach (string line in new[] { "menu 1281", "set F tbxCode ING" + n, "press F 1", "press F mtxClass 1" })
                        act(line);
                    Assert.Equal("V" + n + " C-" + n, certs.GetValue("U_BPCode", 0) + " " + certs.GetValue("U_CertNum", 0));
                }
                // ING3 is added while ING2's certificate is still shown, and it must save none of
                // it.
                foreach (string line in new[] { "menu 1282", "set F tbxCode ING3", "press F 1" })
                    act(line);
                rs.DoQuery("SELECT string_agg(\"U_CertNum\", ',' ORDER BY \"U_CertNum\") FROM \"@DORBEFEN_IMD3\"");
                // Ordered aggregation of every saved number: a copy carried into ING3 would give
                // C-1,C-2,C-2 instead.
                Assert.Equal("C-1,C-2", rs.Fields.Item(0).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void DeletingASavedCertificateRemovesIt()
        {
            Company company = FreshDatabase.Make("sbo_test_ingredients_imdcertdel", "Ingredients", "IngredientClassification");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\") VALUES ('V1', 'One');" +
                    "INSERT INTO \"@DORBEFEN_OICS\" (\"Code\", \"Name\", \"U_Code\") VALUES ('CLS1', 'CLS1', 'CLS1')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_IDTIMD").LoadForm();
                System.Action<string> act = line => run.Invoke(null, new object[] { application, line.Split(' ')[0], line.Split(' ').Skip(1).Select(w => w == "F" ? form.UniqueID : w).ToList() });

                // Adds ING1 with certificate C-1 as above and finds it again. It then right-clicks
                // grid row 0 and runs the grid's delete entry, whose menu ID joins the form type,
                // the grid and del with bars, and finally presses OK.
                foreach (string line in new[] { "menu 1282", "set F tbxCode ING1", "press F tabCer", "rclick F mtxClass", "menu 1292",
                    "choose F mtxClass U_ClassCode 1 CLS1", "press F mtxClass 1", "choose F grdCerts U_BPCode 0 V1", "cell F grdCerts U_CertNum 0 C-1", "press F 1",
                    "menu 1281", "set F tbxCode ING1", "press F 1", "press F mtxClass 1", "rclick F grdCerts U_BPCode 0", "menu DORBEFEN_IgdMasterData|grdCerts|del", "press F 1" })
                    act(line);

                rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_IMD3\"");
                // No row is left, so the delete reached the table and not just the grid.
                Assert.Equal(0, System.Convert.ToInt32(rs.Fields.Item(0).Value));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
