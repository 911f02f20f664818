// The test protocol screen (its form XML loaded as the client shows it; its initializer does not compile yet):
// the revision box's list opens the revisions of the protocol's item in the data selector, and the revision
// picked there becomes the protocol's revision.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class TestProtocolRevisionPickTests
    {
        [Fact]
        public void TheRevisionPickedInTheDataSelectorBecomesTheProtocolsRevision()
        {
            Company company = FreshDatabase.Make("sbo_test_s14sel2_tclrev", "QualityControl.TestProtocol", "ItemDetails", "BillOfMaterials", "Operations");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('PART', 'PART', 'PART')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_ParentItemCode\") VALUES ('PART', 1, 'R1', 'First', 'ACT', 'PART'), ('PART', 2, 'R2', 'Second', 'ACT', 'PART')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml"))
                    .Replace("uid=\"DORBEFEN_TestPrcl\"", "uid=\"TCLREV\"");
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("TCLREV");
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                Gui.DBDataSource protocol = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCL");
                protocol.SetValue("U_ItemCode", 0, "PART");
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tprRvCTbx", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                Assert.Equal("R2", selector.DataSources.DataTables.Item("dataTable").GetValue("U_Code", 1));
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                Assert.Equal("R2", protocol.GetValue("U_RevCode", 0).Trim());
                Assert.Equal("PART", protocol.GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
