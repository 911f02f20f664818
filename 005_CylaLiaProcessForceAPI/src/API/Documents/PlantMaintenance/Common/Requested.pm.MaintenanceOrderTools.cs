using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    public static partial class MaintenanceOrderTools
    {
        /// <summary>What triggered a scheduled order (the valid values of the orders' U_PmSchTriggeredBy, as installed).</summary>
        public static Dictionary<string, string> GetTriggeredBy(string token = "")
        {
            return GetFieldValidValues(token, "@DORBEFEN_OMTR", "PmSchTriggeredBy");
        }

        /// <summary>
        /// Moves the given maintenance orders (by DocEntry) from the status fromStatus to toStatus
        /// (codes of U_MOStatus). An order in another status is left as it is (a warning); an order
        /// that cannot be read or saved gives an error.
        /// </summary>
        public static Result UpdateMOStatuses(string token, List<string> docEntries, string fromStatus, string toStatus)
        {
            var result = new Result();
            var newStatus = (MaintenanceOrderStatus)FieldValueConverter.ToFieldType(toStatus, typeof(MaintenanceOrderStatus));
            foreach (string docEntry in docEntries)
            {
                IMaintenanceOrder order = UdoFactoryClass.CreateDocument(token, ObjectTypes.MaintenanceOrder);
                if (order.GetByKey(docEntry) != 0)
                {
                    result.Add(new Error(order.ErrorDescription));
                    continue;
                }
                if ((string)FieldValueConverter.ToDatabase(order.U_MOStatus) != fromStatus)
                {
                    result.Add(new Error(string.Format("Maintenance order {0} is not in status {1}.", order.DocNum, fromStatus)) { IsWarning = true });
                    continue;
                }
                order.U_MOStatus = newStatus;
                if (order.Update() != 0)
                {
                    result.Add(new Error(order.ErrorDescription));
                }
            }
            return result;
        }

        /// <summary>Removes the template's checklist lines of the task line taskLineNum (U_TaskLineNum); the other lines stay.</summary>
        public static void DeleteChecklistFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.IMaintenanceOrderTemplate template, int taskLineNum)
        {
            var checklists = template.Checklists;
            for (int line = checklists.Count - 1; line >= 0; line--)
            {
                checklists.SetCurrentLine(line);
                if (checklists.U_TaskLineNum == taskLineNum)
                    checklists.DelRowAtPos(line);
            }
        }

        /// <summary>Removes the template's route checklist lines of the route task line routeTaskLineNum (U_RouteTaskLineNum); the other lines stay.</summary>
        public static void DeleteRouteChecklistFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.IMaintenanceOrderTemplate template, int routeTaskLineNum)
        {
            var routeChecklists = template.RouteChecklists;
            for (int line = routeChecklists.Count - 1; line >= 0; line--)
            {
                routeChecklists.SetCurrentLine(line);
                if (routeChecklists.U_RouteTaskLineNum == routeTaskLineNum)
                    routeChecklists.DelRowAtPos(line);
            }
        }

        /// <summary>
        /// Removes the template's route template line whose line number is templateLineNum with the
        /// lines that belong to it: its route tasks (U_TemplateLineNo) and their route checklist
        /// lines, its route materials and route tools.
        /// </summary>
        public static void DeleteRouteTemplateFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.IMaintenanceOrderTemplate template, int templateLineNum)
        {
            var routeTasks = template.RouteTasks;
            for (int line = routeTasks.Count - 1; line >= 0; line--)
            {
                routeTasks.SetCurrentLine(line);
                if (routeTasks.U_TemplateLineNo == templateLineNum)
                {
                    DeleteRouteChecklistFromUdo(template, routeTasks.U_LineNum);
                    routeTasks.DelRowAtPos(line);
                }
            }
            DeleteRouteMaterialsFromUdo(template, templateLineNum);
            var routeTools = template.RouteTools;
            for (int line = routeTools.Count - 1; line >= 0; line--)
            {
                routeTools.SetCurrentLine(line);
                if (routeTools.U_TemplateLineNo == templateLineNum)
                    routeTools.DelRowAtPos(line);
            }
            var routeTemplates = template.RouteTemplates;
            for (int line = routeTemplates.Count - 1; line >= 0; line--)
            {
                routeTemplates.SetCurrentLine(line);
                if (routeTemplates.U_LineNum == templateLineNum)
                    routeTemplates.DelRowAtPos(line);
            }
        }
    }
}
