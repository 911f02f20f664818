// The bill of materials screen (menu DORBEFEN_2) on a database of its own: a click on the header's revision link
// (item 59) lists the revisions of the bill's item in the data selector, and the revision picked there is the bill's.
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

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsRevisionLinkTests
    {
        [Fact]
        public void TheRevisionPickedFromTheLinkIsTheBillsRevision()
        {
            // R1 is active and R2 has the status ENG; both are expected in the grid, so the list
            // is not limited to active revisions.
            Company company = FreshDatabase.Make("sbo_test_billofmaterials_revlink", "BillOfMaterials", "ItemDetails");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('IDCAKE', 'IDCAKE', 'CAKE'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\") VALUES ('IDCAKE', 1, 'R1', 'First', 'ACT'), ('IDCAKE', 2, 'R2', 'Second', 'ENG')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
            // Only the header item is set; the link lists the revisions of that item.
            header.SetValue("U_ItemCode", 0, "CAKE");

            // Item 59 is pressed through the command runner, and the selector it opens is then the
            // active form.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "59" } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            Assert.Equal(2, ((Gui.Grid)selector.Items.Item("grid").Specific).Rows.Count);
            // Grid row "1" gives R2, the second revision as inserted; selectBtn writes it back to
            // the bill.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            // The picked revision is read from the header data source, not from a field on the
            // form.
            Assert.Equal("R2", header.GetValue("U_Revision", 0).Trim());
            company.Disconnect();
        }
    }
}
