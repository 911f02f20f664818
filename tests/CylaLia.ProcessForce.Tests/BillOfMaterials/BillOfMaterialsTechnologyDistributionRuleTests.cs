/*
 * Tests that a distribution rule picked for a resource line on the technology screen is saved with
 * the bill. The test connects the UI, registers the add-on's handlers and loads the screen. It
 * then fills a routing, an operation and a resource line in both the screen's database sources and
 * its grid tables. Next it opens the rule selection screen from the resource grid's link and picks
 * rule CC1 there. Last, it adds the bill and reads the stored resource row back through the
 * company's recordset.
 */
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
    /// <summary>
    /// The bill of materials technology screen's resource lines: the distribution rule link opens the
    /// distribution rule selection screen, the rule picked there lands in the line, and adding the bill keeps it.
    /// </summary>
    public class BillOfMaterialsTechnologyDistributionRuleTests
    {
        /// <summary>
        /// Internal static Commands.Run of the UI assembly, called by reflection with the
        /// application, a command name ("set", "link", "choose", "press") and its arguments; every
        /// user action below goes through it.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void TheRulePickedForAResourceLineIsSavedWithTheBill()
        {
            // Each test class uses a database name of its own, so its fresh database holds only
            // what this test inserts.
            Company company = FreshDatabase.Make("sbo_test_billofmaterials_rule3", "BillOfMaterials");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // An active rule CC1 in dimension 1, the only row the selection screen can list, and
            // the value the test expects on the resource line.
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The UI assembly is loaded before the registrations, so its handlers can be found and
            // hooked; all of this runs before the form loads, or the screen's events would reach
            // no handler.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
            try
            {
                application.ActivateMenuItem("1282");
                // Field 7 takes the bill's item code, BOMT-RULE.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-RULE" } });
                // The routing, operation and resource are written twice: into the database sources
                // the save reads, and into the grid tables (OprGrdDT, OprRscGrdDT) the screen
                // shows. The two copies are kept in step row by row.
                var routings = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                routings.InsertRecord(routings.Size);
                routings.SetValue("U_RtgCode", 0, "RTG-CUT");
                var operations = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM12");
                operations.InsertRecord(operations.Size);
                var operationRows = form.DataSources.DataTables.Item("OprGrdDT");
                operationRows.Rows.Add();
                var resources = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                resources.InsertRecord(resources.Size);
                var resourceRows = form.DataSources.DataTables.Item("OprRscGrdDT");
                resourceRows.Rows.Add();
                foreach (var field in new[] { "U_RtgCode", "U_OprCode", "U_RtgOprCode" })
                {
                    // Keys per field: routing RTG-CUT, operation OP-CUT, routing operation 1. The
                    // database sources take text, the grid tables take the number 1 for
                    // U_RtgOprCode.
                    string value = field == "U_RtgCode" ? "RTG-CUT" : field == "U_OprCode" ? "OP-CUT" : "1";
                    operations.SetValue(field, 0, value);
                    operationRows.SetValue(field, 0, field == "U_RtgOprCode" ? (object)1 : value);
                    resources.SetValue(field, 0, value);
                    resourceRows.SetValue(field, 0, field == "U_RtgOprCode" ? (object)1 : value);
                }
                // The resource line is RSC-SAW with line number 1 and routing-operation-resource
                // number 1. As above, it is text in the source and a number in the grid.
                resources.SetValue("U_RscCode", 0, "RSC-SAW");
                resourceRows.SetValue("U_RscCode", 0, "RSC-SAW");
                resources.SetValue("U_LineNum", 0, "1");
                resourceRows.SetValue("U_LineNum", 0, 1);
                resources.SetValue("U_RtgOprRscCode", 0, "1");
                resourceRows.SetValue("U_RtgOprRscCode", 0, 1);
                ((Gui.Grid)form.Items.Item("OprGrd").Specific).Rows.SelectedRows.Add(0);

                // The link on column OcrCodeDS of resource row 0 is what makes the distribution
                // rule screen the active form.
                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "OprRscGrd", "OcrCodeDS", "0" } });
                Gui.Form selection = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DistrRule", selection.TypeEx);
                // On that screen, item 3, column Col02, row 1 takes CC1, and button 1 confirms;
                // the rule must then sit in the resource grid's row 0.
                run.Invoke(null, new object[] { application, "choose", new List<string> { selection.UniqueID, "3", "Col02", "1", "CC1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selection.UniqueID, "1" } });
                Assert.Equal("CC1", resourceRows.GetValue("U_OcrCode", 0));

                // Button 1 on the bill screen adds the bill. The recordset query then must find
                // exactly one resource row, still carrying the picked rule.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                rs.DoQuery("SELECT \"U_RscCode\", \"U_OcrCode\" FROM \"@DORBEFEN_BOM16\"");
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("RSC-SAW", rs.Fields.Item("U_RscCode").Value);
                Assert.Equal("CC1", rs.Fields.Item("U_OcrCode").Value);
            }
            finally
            {
                // The form is closed before the company disconnects, even when an assertion fails.
                form.Close();
                company.Disconnect();
            }
        }
    }
}
