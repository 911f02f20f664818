// The task screen's checklist point type list (TaskEventHandler.ItemEvents): a data selector with the point types of
// the line item's points; the type picked and its description go into the line.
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
    public class TaskChecklistPointTypePickTests
    {
        [Fact]
        public void ThePickedPointTypeGoesIntoTheLine()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_tskpt", "PlantMaintenance.Task", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.EffectiveMeterType", "PlantMaintenance.Inspection", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.Priority");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Item PUMP gets three points: P1 and P2 of type BRG (Bearing), and P3 of type SHF
            // (Shaft).
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMIT\" (\"Code\", \"Name\") VALUES ('PUMP', 'PUMP')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MIT4\" (\"Code\", \"LineId\", \"U_PointId\", \"U_PointType\", \"U_PointTypeDescription\") VALUES " +
                "('PUMP', 1, 'P1', 'BRG', 'Bearing'), ('PUMP', 2, 'P2', 'BRG', 'Bearing'), ('PUMP', 3, 'P3', 'SHF', 'Shaft')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                // The try/finally disconnects the company even when an assertion fails.
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Task").LoadForm();
                Gui.DBDataSource line = form.DataSources.DBDataSources.Item("@DORBEFEN_TSK1");
                // A line is inserted at row 0 with MICode PUMP, so the selector is built from
                // PUMP's points.
                line.InsertRecord(0);
                line.SetValue("U_MICode", 0, "PUMP");
                ((Gui.Matrix)form.Items.Item("DORBEFEN_TSK1").Specific).LoadFromDataSource();
                // The choose on PointType of row 1 opens the data selector, which is then taken as
                // the active form.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_TSK1", "PointType", "1", "SHF" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // Three points give two rows, because BRG is shared by P1 and P2 and each type is
                // listed once.
                Assert.Equal(2, selector.DataSources.DataTables.Item(0).Rows.Count);
                // Grid row "1" is pressed and then selectBtn confirms it. The assertions expect
                // SHF to land in the line.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                line = form.DataSources.DBDataSources.Item("@DORBEFEN_TSK1");
                Assert.Equal("SHF", line.GetValue("U_PointType", 0).Trim());
                // The description Shaft comes from U_PointTypeDescription of PUMP's SHF point, not
                // from the code typed.
                Assert.Equal("Shaft", line.GetValue("U_PointTypeDescription", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
