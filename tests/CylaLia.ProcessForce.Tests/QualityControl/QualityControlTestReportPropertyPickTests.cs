// The QC test report selection screen's property matrices (ItPropMtx, TsPropMtx with the lists CFL_ItemProp,
// CFL_TestProp): a property picked there lands, code and name, in the table the report reads.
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
    /// Drives the report selection screen's two property matrices: one pick in each, then two picks
    /// on the same row of the item matrix.
    /// </summary>
    public class QualityControlTestReportPropertyPickTests
    {
        [Fact]
        public void PickedPropertiesFillTheReportsPropertyTables()
        {
            // The database is made with the item property and test property modules, whose tables
            // are seeded next.
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qctrep", "ItemProperty", "QualityControl.TestProperty");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Item property COLOUR, named Colour, stored under Code 1.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIPR\" (\"Code\", \"Name\", \"U_PrpCode\", \"U_PrpName\") VALUES ('1', '1', 'COLOUR', 'Colour')");
                // Test property PH, named Acidity, also under Code 1; its name differs from its
                // code, so a swapped column would show.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OTPR\" (\"Code\", \"Name\", \"U_TestPrpCode\", \"U_TestPrpName\") VALUES ('1', '1', 'PH', 'Acidity')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCTREP").LoadForm();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // Arguments are form, matrix, column, matrix row 1 and the Code of the record
                // picked, here 1 for COLOUR.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItPropMtx", "itmCodCol", "1", "1" } });
                // The same pick on the test property matrix, where Code 1 gives PH.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "TsPropMtx", "prpCodCol", "1", "1" } });

                // Matrix row 1 corresponds to data table row 0, where both the code and the name
                // of each pick are expected.
                Gui.DataTable items = form.DataSources.DataTables.Item("itemPrpDT"), tests = form.DataSources.DataTables.Item("testPrpDT");
                Assert.Equal("COLOUR", items.GetValue("itmCodCol", 0));
                Assert.Equal("Colour", items.GetValue("itmNamCol", 0));
                Assert.Equal("PH", tests.GetValue("prpCodCol", 0));
                Assert.Equal("Acidity", tests.GetValue("prpNamCol", 0));
            }
            finally
            {
                // Disconnects in finally so the connection closes even after a failed assertion.
                company.Disconnect();
            }
        }

        /// <summary>
        /// Picks twice on the same row of the item matrix to check that the second pick overwrites
        /// the first instead of adding a row.
        /// </summary>
        [Fact]
        public void ASecondPickReplacesTheOnePropertyPickedBefore()
        {
            Company company = FreshDatabase.Make("sbo_test_qualitycontrol_qctrepnext", "ItemProperty", "QualityControl.TestProperty");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Two item properties: Code 1 is COLOUR and Code 2 is SIZE; no test property is
                // seeded, since only the item matrix is used.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIPR\" (\"Code\", \"Name\", \"U_PrpCode\", \"U_PrpName\") VALUES ('1', '1', 'COLOUR', 'Colour'), ('2', '2', 'SIZE', 'Size')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCTREP").LoadForm();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItPropMtx", "itmCodCol", "1", "1" } });
                // Second pick on row 1 with Code 2, so SIZE is expected to replace COLOUR.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "ItPropMtx", "itmCodCol", "1", "2" } });

                Gui.DataTable items = form.DataSources.DataTables.Item("itemPrpDT");
                // One row after two picks shows the second replaced the first rather than being
                // appended.
                Assert.Equal(1, items.Rows.Count);
                Assert.Equal("SIZE", items.GetValue("itmCodCol", 0));
            }
            finally
            {
                // Released in finally as in the first test.
                company.Disconnect();
            }
        }
    }
}
