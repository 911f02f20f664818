using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderEventHandler
    {
        /// <summary>Empties the route lines shown for the chosen route template (as the template screen's handler does): its route tasks, route checklist, materials and tools.</summary>
        internal static void ClearCurrentTablesAndMatrixes(Form form)
        {
            Schedule.ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
            Schedule.ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
            Schedule.ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
            Schedule.ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
        }
    }
}
