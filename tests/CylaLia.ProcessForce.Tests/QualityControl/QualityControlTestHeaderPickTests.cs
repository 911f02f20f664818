// The QC test screen's header lists: the complaint (CFL_ComplaintNo), project (CFL_ProjectCode), inspector
// (CFL_InspectorCode) and business partner (CFL_BusinessPartnerCode) picked on their boxes become the test's.
using System.Collections.Generic;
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// A single test picks a value in each of the four header lists and compares the stored header
    /// fields.
    /// </summary>
    public class QualityControlTestHeaderPickTests
    {
        [Fact]
        public void TheComplaintProjectInspectorAndPartnerPickedBecomeTheTests()
        {
            // The returned Company runs the seeding SQL, and the finally block disconnects it.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qcthdr", "QualityControl.QualityControlTest", "QualityControl.Complaint", "QualityControl.Inspector");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The complaint row uses DocEntry 4 with complaint number 12, and the inspector
                // row uses Code '1' with inspector code INS1; the picks below use these keys.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OCPL\" (\"DocEntry\", \"DocNum\", \"U_ComplaintNo\", \"U_ItemCode\") VALUES (4, 7, 12, 'QI')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OINS\" (\"Code\", \"Name\", \"U_InsCode\", \"U_InsName\") VALUES ('1', 'INS1', 'INS1', 'Inspector one')");
                rs.DoQuery("INSERT INTO \"OPRJ\" (\"PrjCode\", \"PrjName\") VALUES ('PRJ1', 'Project one')");
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('C1', 'Customer one', 'C')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
                application.ActivateMenuItem("1282");
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // Each pair is the box's item id and the key chosen in its list: DocEntry 4 for
                // the complaint, Code 1 for the inspector, and the codes themselves for the
                // project and the partner.
                foreach (var pick in new[] { new[] { "ComplaintNoTbx", "4" }, new[] { "PrjCodeTbx", "PRJ1" }, new[] { "InsCodeTbx", "1" }, new[] { "BpCodeTbx", "C1" } })
                    run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, pick[0], pick[1] } });

                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
                // The stored value can differ from the key that was picked: complaint 4 stores its
                // number 12 and inspector 1 stores INS1, while PRJ1 and C1 are stored unchanged.
                // Select keeps the field order aligned with the expected array.
                Assert.Equal(new[] { "12", "PRJ1", "INS1", "C1" }, new[] { "U_ComplaintNo", "U_PrjCode", "U_InsCode", "U_BpCode" }.Select(f => header.GetValue(f, 0).Trim()));
            }
            finally
            {
                // Disconnecting in finally closes the company connection even when an assertion
                // throws.
                company.Disconnect();
            }
        }
    }
}
