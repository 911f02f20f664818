// The maintenance order screen (form DORBEFEN_MainOrd): what is picked in the data selectors its choose-from-list
// handler opens reaches the row the list was opened from (MaintenanceOrderEventHandler's OnDataSelectionAfter):
// a condition into the checklist line's grid row, a maintainable item into a material line.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class MaintenanceOrderSelectorPickTests
    {
        [Fact]
        public void ThePickedConditionAndMaterialItemGoIntoTheirLines()
        {
            // Make returns the Company used below to seed the tables directly; the finally block
            // disconnects it even when an assert fails.
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mopick", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule", "PlantMaintenance.Inspection");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Two maintainable items are seeded: PUMP, whose condition lines follow, and
                // GASKET, the item picked later for the material line; only GASKET carries an item
                // type.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\", \"U_Description\", \"U_ItemType\") VALUES ('PUMP', 'PUMP', 'Pump', NULL), ('GASKET', 'GASKET', 'Gasket', 'P')");
                // PUMP gets two condition lines under aspect VIB, LOOSE and WORN, so the condition
                // selector has two rows, and the press on grid row 1 later picks WORN.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT7\" (\"Code\", \"LineId\", \"U_Aspect\", \"U_Condition\", \"U_ConditionDescription\") VALUES " +
                    "('PUMP', 1, 'VIB', 'LOOSE', 'Loose'), ('PUMP', 2, 'VIB', 'WORN', 'Worn')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                application.ActivateMenuItem("1282");
                var line = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR2");
                // InsertRecord runs only when the source is empty, so the SetValue calls at offset
                // 0 always have a record to write to.
                if (line.Size == 0) line.InsertRecord(0);
                line.SetValue("U_LineNum", 0, "1");
                // The MTR2 line numbered 1 names PUMP, the item whose conditions were seeded; the
                // checklist grid row below refers to it through LineNo 1.
                line.SetValue("U_MICode", 0, "PUMP");
                var table = form.DataSources.DataTables.Item("Checklist");
                // The Checklist data table gets one row with LineNo 1; the matrix is reloaded
                // afterwards so CheckMtx shows that row and the choose command has a row 1 to open
                // from.
                table.Rows.Add(1);
                table.SetValue("LineNo", 0, 1);
                ((Gui.Matrix)form.Items.Item("CheckMtx").Specific).LoadFromDataSource();
                var material = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR3");
                if (material.Size == 0) material.InsertRecord(0);
                // Only the item code is set on the material line; the last asserts show that the
                // pick adds U_MICode and U_MIName and leaves I-GASKET in place.
                material.SetValue("U_ItemCode", 0, "I-GASKET");
                ((Gui.Matrix)form.Items.Item("DORBEFEN_MTR3").Specific).LoadFromDataSource();

                // Commands.Run is not public in the SAPbouiCOM assembly, so it is found by
                // reflection once and reused for every simulated user action.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // The choose command opens the list from CheckMtx's Condition column at row 1 with
                // WORN as the typed text; the form that becomes active must be the data selector.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "CheckMtx", "Condition", "1", "WORN" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // The selector's grid rows count from zero: 1 is the second row, WORN, while the
                // single-row list later is picked with 0.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                // The pick is checked both in the data table at offset 0 and in the matrix cell at
                // row 1, because the handler has to store the value and also show it.
                Assert.Equal("WORN", ((string)table.GetValue("Condition", 0)).Trim());
                var conditionCell = ((Gui.Matrix)form.Items.Item("CheckMtx").Specific).Columns.Item("Condition").Cells.Item(1).Specific as Gui.EditText;
                Assert.Equal("WORN", conditionCell.Value.Trim());

                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MTR3", "MICode", "1", "GASKET" } });
                selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // The material line's list offers exactly one candidate row.
                Assert.Equal(1, selector.DataSources.DataTables.Item(0).Rows.Count);
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
                // The data source is fetched again from the form after the selector closes, and
                // only then read.
                material = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR3");
                Assert.Equal("GASKET", material.GetValue("U_MICode", 0).Trim());
                Assert.Equal("Gasket", material.GetValue("U_MIName", 0).Trim());
                Assert.Equal("I-GASKET", material.GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
