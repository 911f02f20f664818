// The complaint screen's revision box (RevTbx with CFL_TrsRevCode): its list opens the revisions of the
// complaint's item in the data selector, and the revision picked there becomes the complaint's revision.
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Every step goes through the client's non-public command runner, so opening the revision list
    /// and picking a row reach the same handlers that a user's own actions reach.
    /// </summary>
    public class ComplaintRevisionPickTests
    {
        [Fact]
        public void TheRevisionPickedInTheDataSelectorBecomesTheComplaintsRevision()
        {
            // The company is disconnected in the finally block, so a failed assertion still
            // releases it.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_cplrev", "QualityControl.Complaint", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('CP-2', 'CP-2', 'CP-2')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_ParentItemCode\") VALUES ('CP-2', 1, 'A', 'First', 'ACT', 'CP-2'), ('CP-2', 2, 'B', 'Second', 'ACT', 'CP-2')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CPL").LoadForm();
                Gui.DBDataSource complaint = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                // The item code is set before the list opens, because the revisions offered are
                // those of the complaint's item.
                complaint.SetValue("U_ItemCode", 0, "CP-2");
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "RevTbx", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                // Opening RevTbx's list must leave the data selector as the active form, or the
                // presses below would go to the wrong form.
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // Grid row 1 is pressed and then the select button; the assertion expects B, the
                // revision on the second inserted line, so row 1 is the second row listed.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                Assert.Equal("B", complaint.GetValue("U_RevCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
