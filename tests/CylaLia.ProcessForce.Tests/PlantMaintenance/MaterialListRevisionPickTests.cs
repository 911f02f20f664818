// The material list screen: a line's revision list opens the active revisions of the line's item in the data
// selector, and the revision picked there becomes the line's revision.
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
    /// Seeds three revisions of item PART, R1 and R2 active and R3 with status INA, and picks R2
    /// through the data selector.
    /// </summary>
    public class MaterialListRevisionPickTests
    {
        [Fact]
        public void TheRevisionPickedInTheDataSelectorBecomesTheLinesRevision()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mltrev", "PlantMaintenance.MaterialList", "ItemDetails");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_ParentItemCode\") VALUES " +
                    "('PART', 1, 'R1', 'First', 'ACT', 'PART'), ('PART', 2, 'R2', 'Second', 'ACT', 'PART'), ('PART', 3, 'R3', 'Old', 'INA', 'PART')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MatList").LoadForm();
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_MLT1");
                // The line's item code is set in the data source and the matrix reloaded, because
                // the revision list is built from the line's item.
                lines.InsertRecord(0);
                lines.SetValue("U_ItemCode", 0, "PART");
                ((Gui.Matrix)form.Items.Item("DORBEFEN_MLT1").Specific).LoadFromDataSource();
                // The value x matches no revision; choosing on RevCode is expected to open the
                // data selector rather than set a value.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MLT1", "RevCode", "1", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                Gui.DataTable listed = selector.DataSources.DataTables.Item("dataTable");
                // Two rows: R3 is left out by its INA status, and row index 1 holds R2.
                Assert.Equal(2, listed.Rows.Count);
                Assert.Equal("R2", listed.GetValue("U_Code", 1));
                // Selects grid row 1, and the select button passes that revision back to the line.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                // The line now holds R2, and the item code is unchanged, so the pick writes only
                // the revision.
                Assert.Equal("R2", lines.GetValue("U_RevisionCode", 0).Trim());
                Assert.Equal("PART", lines.GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                // Disconnects the Company even when an assertion above fails.
                company.Disconnect();
            }
        }
    }
}
