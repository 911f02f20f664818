// The template checkpoint screen: the header's category list (CFL_HdrMiCategory on MiCtgTbx) offers only the
// maintainable item categories of the header's class; a category picked becomes the checkpoint's with its
// class, and the findings of that class and category are imported.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// Single test of the header category pick: one category of the header's class and one of
    /// another class are offered, and only the first may be taken.
    /// </summary>
    public class TemplateCheckpointCategoryPickTests
    {
        [Fact]
        public void ACategoryOfTheClassIsPickedWithItsClassAndTheClassFindings()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_tchctg", "PlantMaintenance.TemplateCheckpoint", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Inspection", "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Priority", "CommonMasterData");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Categories CENT (class PMP) and AXL (class FAN) are both for entity MI. Findings
            // LEAK and NOISE each have one class line: LEAK under PMP/CENT and NOISE under
            // FAN/AXL. So a CENT pick on a PMP checkpoint should import LEAK and not NOISE.
            foreach (var q in new[] {
                "INSERT INTO \"@DORBEFEN_OCTG\" (\"Code\", \"Name\", \"U_Entity\", \"U_ClassCode\") VALUES ('CENT', 'CENT', 'MI', 'PMP'), ('AXL', 'AXL', 'MI', 'FAN')",
                "INSERT INTO \"@DORBEFEN_OIFN\" (\"Code\", \"Name\", \"U_Description\", \"U_General\") VALUES ('LEAK', 'LEAK', 'Leak', 'N'), ('NOISE', 'NOISE', 'Noise', 'N')",
                "INSERT INTO \"@DORBEFEN_IFN1\" (\"Code\", \"LineId\", \"U_ClassCode\", \"U_CategoryCode\") VALUES ('LEAK', 1, 'PMP', 'CENT'), ('NOISE', 1, 'FAN', 'AXL')" })
                rs.DoQuery(q);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The reflected Run method is looked up once and reused for both picks.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCH");
                // The header class is set to PMP before any pick; it is the value the category
                // list is limited by.
                header.SetValue("U_MIClass", 0, "PMP");

                // AXL belongs to FAN, so picking it on a PMP checkpoint must leave the category
                // empty.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCtgTbx", "AXL" } });
                Assert.Equal("", header.GetValue("U_MICategory", 0).Trim());

                // CENT belongs to PMP, so the header takes CENT and keeps PMP as its class.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "MiCtgTbx", "CENT" } });
                Assert.Equal("CENT", header.GetValue("U_MICategory", 0).Trim());
                Assert.Equal("PMP", header.GetValue("U_MIClass", 0).Trim());
                Gui.DBDataSource findings = form.DataSources.DBDataSources.Item("@DORBEFEN_TCH1");
                // The first findings line must be LEAK, the one finding classed under PMP with
                // category CENT.
                Assert.Equal("LEAK", findings.GetValue("U_FindCode", 0).Trim());
            }
            finally
            {
                // The database connection is closed whether or not the assertions pass.
                company.Disconnect();
            }
        }
    }
}
