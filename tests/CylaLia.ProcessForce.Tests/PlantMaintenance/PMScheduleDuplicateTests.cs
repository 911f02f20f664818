// The PM schedule screen (form type DORBEFEN_PMSchedule): its Duplicate menu entry opens a new schedule
// in add mode with the header and the lines of the schedule on screen, and closes that one.
using System.Linq;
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
    /// Both facts build the schedule only in the form's data sources, without saving it, and then
    /// raise the added Duplicate menu entry with the form selected.
    /// </summary>
    public class PMScheduleDuplicateTests
    {
        [Fact]
        public void DuplicateOpensANewScheduleWithTheHeaderAndTheTaskLinesAndClosesTheFirst()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_pmsdup", "PlantMaintenance", "CommonMasterData");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Registers a menu entry with UniqueID Duplicate, so ActivateMenuItem below has an
            // entry to raise.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);

            // The form is dispatched by the key DORBEFEN_OPMS, while the copy is asserted to have
            // the form type DORBEFEN_PMSchedule.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            string first = form.UniqueID;
            form.DataSources.DBDataSources.Item("@DORBEFEN_OPMS").SetValue("U_Remarks", 0, "Monthly oil check");
            Gui.DBDataSource tasks = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS2");
            // Clearing before the insert leaves record 0 as the only task line, so the line looked
            // for in the copy is the one set here.
            tasks.Clear();
            tasks.InsertRecord(0);
            tasks.SetValue("U_TaskCode", 0, "OILCHK");
            tasks.SetValue("U_TaskName", 0, "Check the oil");
            // Selects the form before the menu activation, so it is the active form when Duplicate
            // is raised.
            form.Select();

            application.ActivateMenuItem("Duplicate");

            // The first form must no longer be among the open forms, and the active form is taken
            // to be the copy.
            Assert.DoesNotContain(application.Forms.Cast<Gui.Form>(), f => f.UniqueID == first);
            Gui.Form copy = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_PMSchedule", copy.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, copy.Mode);
            Assert.Equal("Monthly oil check", copy.DataSources.DBDataSources.Item("@DORBEFEN_OPMS").GetValue("U_Remarks", 0).Trim());
            Gui.DBDataSource copyTasks = copy.DataSources.DBDataSources.Item("@DORBEFEN_PMS2");
            // Searches every record of the copy's task lines rather than index 0, so the check
            // holds wherever the copied line lands.
            Assert.Contains(Enumerable.Range(0, copyTasks.Size), i => copyTasks.GetValue("U_TaskCode", i).Trim() == "OILCHK"
                && copyTasks.GetValue("U_TaskName", i).Trim() == "Check the oil");
        }

        /// <summary>
        /// The route line in PMS4 gets LineId 1 and the route task in PMS5 gets U_TemplateLineNo 1,
        /// the same value. No maintainable item is set on the header.
        /// </summary>
        [Fact]
        public void DuplicateCopiesTheRouteTasksOfARouteTemplateWithoutAnItem()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_pmsdupr", "PlantMaintenance", "CommonMasterData");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"Duplicate\" FatherUID=\"1280\" String=\"Duplicate\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            string first = form.UniqueID;
            Gui.DBDataSource routeLines = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS4");
            routeLines.Clear();
            routeLines.InsertRecord(0);
            routeLines.SetValue("LineId", 0, "1");
            routeLines.SetValue("U_Sequence", 0, "10");
            routeLines.SetValue("U_TemplateCode", 0, "SEAL");
            Gui.DBDataSource routeTasks = form.DataSources.DBDataSources.Item("@DORBEFEN_PMS5");
            routeTasks.Clear();
            routeTasks.InsertRecord(0);
            routeTasks.SetValue("U_TemplateLineNo", 0, "1");
            routeTasks.SetValue("U_TaskCode", 0, "DRAIN");
            form.Select();

            application.ActivateMenuItem("Duplicate");

            Gui.Form copy = application.Forms.ActiveForm;
            // This fact checks only that a different form became active, not that the first one
            // closed.
            Assert.NotEqual(first, copy.UniqueID);
            Gui.DBDataSource copyRouteTasks = copy.DataSources.DBDataSources.Item("@DORBEFEN_PMS5");
            // Looks for DRAIN across every route task record of the copy, as the first fact does
            // for task lines.
            Assert.Contains(Enumerable.Range(0, copyRouteTasks.Size), i => copyRouteTasks.GetValue("U_TaskCode", i).Trim() == "DRAIN");
        }
    }
}
