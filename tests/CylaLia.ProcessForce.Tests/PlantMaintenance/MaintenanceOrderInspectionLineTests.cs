// The maintenance order screen (form DORBEFEN_MainOrd): the checklist of the selected task shows an inspection line's
// (type IN) aspect point, method and condition (MaintenanceOrderUITools.LoadChecklist; the callers'
// CheckpointType.AspectInspection is IN), its aspect point locked on a closed order.
using System.Collections.Generic;
using System.Linq;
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
    /// The task, checklist line and order status are written straight into the form's data sources.
    /// A press on the checklist then loads what the checks read.
    /// </summary>
    public class MaintenanceOrderInspectionLineTests
    {
        [Fact]
        public void AnInspectionLineShowsItsAspectPoint()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_moins", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule", "PlantMaintenance.Inspection");
            // The finally block disconnects the company whatever the asserts do.
            try
            {
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                application.ActivateMenuItem("1282");
                var task = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR1");
                if (task.Size == 0) task.InsertRecord(0);
                task.SetValue("LineId", 0, "1");
                task.SetValue("U_TaskCode", 0, "T1");
                ((Gui.Matrix)form.Items.Item("DORBEFEN_MTR1").Specific).LoadFromDataSource();
                var line = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR2");
                if (line.Size == 0) line.InsertRecord(0);
                line.SetValue("LineId", 0, "1");
                line.SetValue("U_TaskLineNum", 0, "1");
                line.SetValue("U_Type", 0, "IN");
                line.SetValue("U_AspectPointId", 0, "AP1");
                line.SetValue("U_MethodCode", 0, "SENSE");
                line.SetValue("U_Condition", 0, "WORN");
                // Header status CL marks the order closed, which is what should lock the aspect
                // point.
                form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR").SetValue("U_MOStatus", 0, "CL");
                // The task picked on the task grid (TskSelRow holds its row), then a press on the checklist.
                form.DataSources.UserDataSources.Item("TskSelRow").ValueEx = "0";
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                // The press on the checklist matrix makes the screen load the checklist of the
                // task at TskSelRow 0.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "CheckMtx" } });

                var table = form.DataSources.DataTables.Item("Checklist");
                // Exactly one row is expected, the single line of task 1.
                Assert.Equal(1, table.Rows.Count);
                Assert.Equal("IN", table.GetValue("Type", 0));
                Assert.Equal(new object[] { "AP1", "SENSE", "WORN" },
                    new[] { table.GetValue("AspectPointId", 0), table.GetValue("MethodCode", 0), table.GetValue("Condition", 0) });
                // A closed order locks the line's aspect point (MaintenanceOrderUITools.GetChecklistPropertiesCells).
                var checklist = (Gui.Matrix)form.Items.Item("CheckMtx").Specific;
                // The column index is looked up by the AspctPoint UID rather than fixed, so the
                // check follows that column wherever it sits in the matrix.
                int aspectPoint = Enumerable.Range(0, checklist.Columns.Count).First(i => checklist.Columns.Item(i).UniqueID == "AspctPoint");
                // Matrix rows count from 1, so row 1 here is data table row 0.
                Assert.False(checklist.CommonSetting.GetCellEditable(1, aspectPoint));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
