// The maintenance order screen's validate handler (MaintenanceOrderEventHandler.OnValidateBefore) on the line matrices:
// a duration typed in a task's EstDur cell is converted and written to the task line (whole seconds),
// one typed in a route order's MODuration cell that is no duration is refused and the cell set to 0:00:00.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The grids are filled through their data sources. Typed cell values then go through the cell
    /// command, and the stored values and the shown cell are checked.
    /// </summary>
    public class MaintenanceOrderLineDurationTests
    {
        [Fact]
        public void ATypedTaskDurationIsConvertedAndARouteOrderDurationThatIsNoneIsRefused()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_modur", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintainableItem",
                "PlantMaintenance.Priority", "PlantMaintenance.Schedule");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
            application.ActivateMenuItem("1282");
            Gui.DBDataSource tasks = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR1");
            // Each source is cleared and given a single row, so matrix row 1 is that row.
            tasks.Clear();
            tasks.InsertRecord(0);
            tasks.SetValue("U_TaskCode", 0, "OIL");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_MTR1").Specific).LoadFromDataSource();
            Gui.DBDataSource routes = form.DataSources.DBDataSources.Item("@DORBEFEN_MTR8");
            routes.Clear();
            routes.InsertRecord(0);
            routes.SetValue("U_Code", 0, "ROUTE1");
            // Route ROUTE1 starts with a U_Duration of 7200 seconds, the value the refused entry
            // must leave untouched.
            routes.SetValue("U_Duration", 0, "7200");
            var route = (Gui.Matrix)form.Items.Item("DORBEFEN_MTR8").Specific;
            route.LoadFromDataSource();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            // The cell command types text into a matrix cell, given the form, matrix, column, row
            // and text. Read as hours and minutes, 1:30 is 1 × 3600 + 30 × 60 = 5400 seconds, and
            // that is the value expected on the task line.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DORBEFEN_MTR1", "EstDur", "1", "1:30" } });
            // 'two hours' is no duration, so the shown cell is reset to 0:00:00 while the route
            // line's stored 7200 stays as it was.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DORBEFEN_MTR8", "MODuration", "1", "two hours" } });

            Assert.Equal("5400", tasks.GetValue("U_EstimatedDuration", 0).Trim());
            Assert.Equal("0:00:00", ((Gui.EditText)route.Columns.Item("MODuration").Cells.Item(1).Specific).Value);
            Assert.Equal("7200", routes.GetValue("U_Duration", 0).Trim());
        }
    }
}
