// The template checkpoint screen (form type DORBEFEN_TempCheck): its Duplicate menu entry opens a new
// checkpoint in add mode with the header (but not the code) and the coded findings lines of the checkpoint
// on screen, and closes that one; the copy is added under a code of its own. The screen is opened behind the licence check, as its menu entry would open it once
// the licence is granted.
using System;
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the constructor makes database
    /// sbo_test_pm_tch and Dispose disconnects it once per test.
    /// </summary>
    public class TemplateCheckpointDuplicateTests : IDisposable
    {
        /// <summary>
        /// Opened in the constructor and disconnected in Dispose; the second test works on a
        /// database of its own besides this one.
        /// </summary>
        readonly Company company;

        public TemplateCheckpointDuplicateTests()
        {
            company = FreshDatabase.Make("sbo_test_pm_tch", "PlantMaintenance.TemplateCheckpoint");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void DuplicateOpensANewCheckpointWithTheHeaderAndTheCodedFindingsAndClosesTheFirst()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
            // The first form's UniqueID is kept so the test can later check that no open form
            // still has it.
            string first = form.UniqueID;
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCH");
            header.SetValue("Code", 0, "OIL");
            header.SetValue("U_MIClass", 0, "PUMP");
            header.SetValue("U_CheckScope", 0, "Check the oil level");
            Gui.DBDataSource findings = form.DataSources.DBDataSources.Item("@DORBEFEN_TCH1");
            // There are three findings lines: LEAK selected (Y), a blank line, and LOW not
            // selected (N), all with U_General N. The copy is expected to keep the two coded lines
            // with their descriptions and select flags.
            foreach (var (code, description, select) in new[] { ("LEAK", "Oil leak", "Y"), ("", "", "N"), ("LOW", "Level low", "N") })
            {
                findings.InsertRecord(findings.Size);
                findings.SetValue("U_FindCode", findings.Size - 1, code);
                findings.SetValue("U_Description", findings.Size - 1, description);
                findings.SetValue("U_Select", findings.Size - 1, select);
                findings.SetValue("U_General", findings.Size - 1, "N");
            }
            form.Select();

            // The form selected just before is the active one this menu entry acts on.
            application.ActivateMenuItem("Duplicate");

            // The first checkpoint's form must be closed after the duplicate.
            Assert.DoesNotContain(application.Forms.Cast<Gui.Form>(), f => f.UniqueID == first);
            Gui.Form copy = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_TempCheck", copy.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, copy.Mode);
            Gui.DBDataSource copyHeader = copy.DataSources.DBDataSources.Item("@DORBEFEN_OTCH");
            // The code is cleared on the copy while class and scope carry over, which lets the
            // copy be added under a code of its own.
            Assert.Equal("", copyHeader.GetValue("Code", 0).Trim());
            Assert.Equal("PUMP", copyHeader.GetValue("U_MIClass", 0).Trim());
            Assert.Equal("Check the oil level", copyHeader.GetValue("U_CheckScope", 0).Trim());
            Gui.DBDataSource copyFindings = copy.DataSources.DBDataSources.Item("@DORBEFEN_TCH1");
            // Each line is rendered as code/description/select. A line without a code starts with
            // "/", so a copied blank line would read "//N".
            var lines = Enumerable.Range(0, copyFindings.Size)
                .Select(i => copyFindings.GetValue("U_FindCode", i).Trim() + "/" + copyFindings.GetValue("U_Description", i).Trim() + "/" + copyFindings.GetValue("U_Select", i).Trim())
                .ToList();
            // Lines starting with "/" are dropped, so only coded lines are compared: LEAK keeps Y,
            // LOW keeps N, in their original order.
            Assert.Equal(new[] { "LEAK/Oil leak/Y", "LOW/Level low/N" }, lines.Where(l => !l.StartsWith("/")));
        }

        /// <summary>
        /// Adds a copy through client commands and checks the stored rows; checkpoint 1 is seeded
        /// with its scope before the form opens.
        /// </summary>
        [Fact]
        public void ADuplicatedCheckpointIsAddedAsANewCheckpoint()
        {
            // A database of its own: the client reads one database of a name at a time.
            Company own = FreshDatabase.Make("sbo_test_pm_tchadd", "PlantMaintenance.TemplateCheckpoint");
            ((Recordset)own.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OTCH\" (\"Code\", \"Name\", \"U_CheckScope\") VALUES ('1', '1', 'Check the oil level')");
            var user = new ClientUser();
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/></action></Menus></Application>";
            user.Application.LoadBatchActions(ref menus);
            // The string returned by Open identifies the form and is passed back to each Do call.
            string form = user.Open("DORBEFEN_TempCheck");
            user.Do("menu", "1290", form);
            // Duplicate is run on the same opened form after menu 1290.
            user.Do("menu", "Duplicate", form);
            // Item 1 is pressed on the DORBEFEN_TempCheck form that ClientUser's Form finds after
            // the duplicate, which stores the copy.
            user.Do("press", user.Form("DORBEFEN_TempCheck").UniqueID, "1");

            // The expected rows, in code order, are the seeded checkpoint 1 and the copy under
            // code 2, both carrying the same scope.
            Assert.Equal("1 Check the oil level | 2 Check the oil level",
                ClientUser.Rows(own, "SELECT \"Code\", \"U_CheckScope\" FROM \"@DORBEFEN_OTCH\" ORDER BY \"Code\""));
            // Only this test's own database is disconnected here; the class's company is
            // disconnected by Dispose.
            own.Disconnect();
        }
    }
}
