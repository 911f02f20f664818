// The PM schedule screen: the route template line's list opens the data selector over the maintenance
// order templates; the template picked there fills the line (its job scope) and the route tasks of the
// line (the template's tasks).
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
    public class PMScheduleRouteTemplatePickTests
    {
        [Fact]
        public void TheTemplatePickedFillsTheRouteLineAndItsTasks()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_pmstpl", "PlantMaintenance", "CommonMasterData");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOT\" (\"Code\", \"U_JobScope\") VALUES ('SEAL', 'Replace the pump seal'); " +
                "INSERT INTO \"@DORBEFEN_MOT1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_TaskCode\", \"U_TaskName\") VALUES ('SEAL', 1, 1, 'DRAIN', 'Drain the pump')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            Gui.DBDataSource routeLines = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS4");
            // Ensures a route line exists, so matrix row 1 maps to record 0.
            if (routeLines.Size == 0) routeLines.InsertRecord(0);
            ((Gui.Matrix)form.Items.Item("DORBEFEN_PMS4").Specific).LoadFromDataSource();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The value x matches no seeded template. What is checked is that the choice on the
            // TempCode column opens a DORBEFEN_DataSelector form, which becomes the active form.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_PMS4", "TempCode", "1", "x" } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            // Presses grid row 0, which holds SEAL, the only template seeded, and then selectBtn.
            // Only after both presses are the route line and its tasks filled on the schedule
            // form.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            Assert.Equal("SEAL", routeLines.GetValue("U_TemplateCode", 0).Trim());
            Assert.Equal("Replace the pump seal", routeLines.GetValue("U_JobScope", 0).Trim());
            // Route tasks live in PMS5, apart from the route lines in PMS4, and are searched over
            // every record.
            Gui.DBDataSource routeTasks = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS5");
            Assert.Contains(Enumerable.Range(0, routeTasks.Size), i => routeTasks.GetValue("U_TaskCode", i).Trim() == "DRAIN");
        }
    }
}
