using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    // The maintenance order's counterparts of the template's line removals, as the order's context
    // menu handler calls them (route lines name their route template line by U_MainOrderLineNo).
    public static partial class MaintenanceOrderTools
    {
        /// <summary>Removes the order's checklist lines of the task line taskLineNum (U_TaskLineNum); the other lines stay.</summary>
        public static void DeleteChecklistFromUdo(IMaintenanceOrder order, int taskLineNum)
        {
            var checklists = order.Checklists;
            for (int line = checklists.Count - 1; line >= 0; line--)
            {
                checklists.SetCurrentLine(line);
                if (checklists.U_TaskLineNum == taskLineNum)
                    checklists.DelRowAtPos(line);
            }
        }

        /// <summary>Removes the order's route checklist lines of the route task line routeTaskLineNum; the other lines stay.</summary>
        public static void DeleteRouteChecklistFromUdo(IMaintenanceOrder order, int routeTaskLineNum)
        {
            var routeChecklists = order.RouteChecklists;
            for (int line = routeChecklists.Count - 1; line >= 0; line--)
            {
                routeChecklists.SetCurrentLine(line);
                if (routeChecklists.U_RouteTaskLineNum == routeTaskLineNum)
                    routeChecklists.DelRowAtPos(line);
            }
        }

        /// <summary>
        /// Removes the order's route template line (route order line) whose line number is lineNum with
        /// its route tasks and their route checklist lines, its route materials and route tools.
        /// </summary>
        public static void DeleteRouteTemplateFromUdo(IMaintenanceOrder order, int lineNum)
        {
            var routeTasks = order.RouteTasks;
            for (int line = routeTasks.Count - 1; line >= 0; line--)
            {
                routeTasks.SetCurrentLine(line);
                if (routeTasks.U_MainOrderLineNo == lineNum)
                {
                    DeleteRouteChecklistFromUdo(order, routeTasks.U_LineNum);
                    routeTasks.DelRowAtPos(line);
                }
            }
            DeleteRouteMaterialsFromUdo(order, lineNum);
            var routeTools = order.RouteTools;
            for (int line = routeTools.Count - 1; line >= 0; line--)
            {
                routeTools.SetCurrentLine(line);
                if (routeTools.U_MainOrderLineNo == lineNum)
                    routeTools.DelRowAtPos(line);
            }
            var routeOrders = order.RouteMaintenanceOrders;
            for (int line = routeOrders.Count - 1; line >= 0; line--)
            {
                routeOrders.SetCurrentLine(line);
                if (routeOrders.U_LineNum == lineNum)
                    routeOrders.DelRowAtPos(line);
            }
        }
    }
}
