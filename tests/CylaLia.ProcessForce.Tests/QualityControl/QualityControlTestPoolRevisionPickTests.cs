// The quality control test pool screen: the revision box's list opens the revisions of the pool's item in the
// data selector, and the revision picked there becomes the pool's revision.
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
    /// Seeds item details for PART with two active revisions and picks the second one through the
    /// pool's revision list.
    /// </summary>
    public class QualityControlTestPoolRevisionPickTests
    {
        [Fact]
        public void TheRevisionPickedInTheDataSelectorBecomesThePoolsRevision()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qcprev", "QualityControlTestPool", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('PART', 'PART', 'PART')");
                // Both revisions are active and belong to PART, so both are expected in the
                // selector, R1 at row 0 and R2 at row 1.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_ParentItemCode\") VALUES ('PART', 1, 'R1', 'First', 'ACT', 'PART'), ('PART', 2, 'R2', 'Second', 'ACT', 'PART')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
                Gui.DBDataSource pool = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCP");
                // The pool's item is set before the list is opened, since the revisions offered
                // are those of the pool's item.
                pool.SetValue("U_ItemCode", 0, "PART");
                // The value x passed with choose is no revision code; the assertions below expect
                // the data selector to be the active form afterwards.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "RevCodTbx", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // Row index 1 of the selector's data table holds the second revision, R2, the row
                // pressed next.
                Assert.Equal("R2", selector.DataSources.DataTables.Item("dataTable").GetValue("U_Code", 1));
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                // The grid row is pressed first to select it, then selectBtn hands it back to the
                // pool.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                // The pick is checked both in the pool's data source and in the edit text shown on
                // the form.
                Assert.Equal("R2", pool.GetValue("U_RevCode", 0).Trim());
                Assert.Equal("R2", ((Gui.EditText)form.Items.Item("RevCodTbx").Specific).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
