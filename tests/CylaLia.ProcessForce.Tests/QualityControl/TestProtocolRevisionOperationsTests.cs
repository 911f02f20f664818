// The test protocol screen (its form XML loaded as the client shows it): the revision box's list opens the
// revisions of the protocol's item in the data selector; the revision picked there becomes the protocol's revision,
// and its operation list is refilled with the operations of that revision's bill of materials (after an empty
// entry), the operation chosen before cleared.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Loads the protocol form's XML under a random uid and sets item JAM with revision R1 and
    /// operation PACK in the header. It then picks revision R2 through the selector that the
    /// revision box opens.
    /// </summary>
    public class TestProtocolRevisionOperationsTests
    {
        [Fact]
        public void APickedRevisionGivesTheOperationsOfItsBillOfMaterials()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_tclrevopr", "QualityControl.TestProtocol", "ItemDetails", "BillOfMaterials", "Operations");
            // The first eight hex digits of a GUID, so the form uid is different on each run.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Item JAM has revisions R1 and R2 (IDT1). Bill B1 (JAM R1) has operation PACK.
                // Bill B2 (JAM R2) has MIX, FILL and MIX again under routing RT2.
                foreach (string sql in new[]
                {
                    "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'MIX', 'Mixing'), ('2', '2', 'FILL', 'Filling'), ('3', '3', 'PACK', 'Packing')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'JAM', 'R1'), ('B2', 'B2', 'JAM', 'R2')",
                    "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('JAM', 'JAM', 'JAM')",
                    "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_ParentItemCode\") VALUES ('JAM', 1, 'R1', 'First', 'ACT', 'JAM'), ('JAM', 2, 'R2', 'Second', 'ACT', 'JAM')",
                    "INSERT INTO \"@DORBEFEN_BOM12\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_OprCode\") VALUES ('B1', 1, 'RT', 'PACK'), ('B2', 1, 'RT', 'MIX'), ('B2', 2, 'RT', 'FILL'), ('B2', 3, 'RT2', 'MIX')",
                })
                    rs.DoQuery(sql);

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml"))
                    .Replace("uid=\"DORBEFEN_TestPrcl\"", "uid=\"TCL" + id + "\"");
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("TCL" + id);
                form.Mode = Gui.BoFormMode.fm_ADD_MODE;
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCL");
                header.SetValue("U_ItemCode", 0, "JAM");
                header.SetValue("U_RevCode", 0, "R1");
                // PACK is B1's only operation. Starting from R1 with PACK lets the clearing and
                // the new list show as a change.
                header.SetValue("U_TrsOprCode", 0, "PACK");

                // The revision R2 picked in the data selector that the revision box's list opens.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // The choose is aimed at the revision box. The selector it opens becomes the
                // active form.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tprRvCTbx", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                // R2 is checked on grid row 1, the row that the grid press below selects.
                Assert.Equal("R2", selector.DataSources.DataTables.Item("dataTable").GetValue("U_Code", 1));
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                // selectBtn confirms the row chosen on the grid.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                Assert.Equal("R2", header.GetValue("U_RevCode", 0).Trim());
                // PACK was chosen under R1; after the revision change the operation is emptied.
                Assert.Equal("", header.GetValue("U_TrsOprCode", 0).Trim());
                var operations = ((Gui.ComboBox)form.Items.Item("trsOprCmb").Specific).ValidValues;
                var listed = Enumerable.Range(0, operations.Count).Select(i => operations.Item(i).Value + "=" + operations.Item(i).Description).ToList();
                // The expected list comes from B2's lines MIX, FILL and MIX: the empty entry
                // first, FILL before MIX, and MIX only once. B1's PACK is absent.
                Assert.Equal(new List<string> { "=", "FILL=Filling", "MIX=Mixing" }, listed);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
