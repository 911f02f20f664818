/*
 * Maps a row picked in a form matrix to the index of the matching line in the maintenance-order
 * document loaded from that form. Each method builds a new document, fills it from the form, and
 * finds the index by comparing U_LineNum values. It returns -1 when nothing matches or an
 * exception is thrown. The task and route lookups build on a first lookup: a checklist row leads
 * to its task through U_TaskLineNum, and a route task row leads to its order line through
 * U_MainOrderLineNo.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using PF = CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    using SAP = SAPbouiCOM;
    using DI = CylaLia.Core.DI;
    internal partial class MaintenanceOrderUITools
    {
        [Log(AttributePriority = 2)]
        internal static int GetCheckListUdoRowNum(SAP.Form form, int checkListMtxRowNumber)
        {
            SAP.Items items = form.Items;
            SAP.Item item = items.Item("CheckMtx");
            SAP.Matrix checkListMatrix = item.Specific as SAP.Matrix;
            SAP.DataSources dataSources = form.DataSources;
            SAP.DataTables dataTables = dataSources.DataTables;
            SAP.DataTable checkTable = dataTables.Item("Checklist");
            SAP.DataRows checklistRows = checkTable.Rows;
            try
            {
                IMaintenanceOrder maintenenceOrder = PF.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, PF.Core.ObjectTypes.ProcessOrder);
                maintenenceOrder.LoadFromForm(form);
                // Matrix rows count from 1 and data table rows from 0, so matrix row 1 reads table
                // row 0.
                int lineNo = checkTable.GetValue("LineNo", checkListMtxRowNumber - 1);
                // The index is a position in the document's checklist collection, not the line
                // number itself, so the two differ once lines are removed or reordered.
                var foundIndex = maintenenceOrder.Checklists.ToList().FindIndex(x => x.U_LineNum == lineNo);
                if (foundIndex < 0)
                {
                    // When no checklist has the selected line number, the last filled checklist
                    // row is used instead; if no row is filled, the null result throws and the
                    // catch returns -1.
                    lineNo = maintenenceOrder.Checklists.LastOrDefault(x => (x as CylaLia.ProcessForce.API.Core.ChildBeans).IsRowFilled()).U_LineNum;
                    foundIndex = maintenenceOrder.Checklists.ToList().FindIndex(x => x.U_LineNum == lineNo);
                }
                return foundIndex;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                // Runs on every exit path, including the early returns, and releases the COM
                // objects in reverse order of acquisition.
                DI.Tools.Memory.ReleaseComObject(checklistRows);
                DI.Tools.Memory.ReleaseComObject(checkTable);
                DI.Tools.Memory.ReleaseComObject(dataTables);
                DI.Tools.Memory.ReleaseComObject(dataSources);
                DI.Tools.Memory.ReleaseComObject(checkListMatrix);
                DI.Tools.Memory.ReleaseComObject(item);
                DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        [Log(AttributePriority = 2)]
        internal static int GetTaskUdoRowNum(SAPbouiCOM.Form form, int checkListMtxRowNum)
        {
            // If the checklist lookup fails, the current line is set to -1, and the result then
            // depends on how SetCurrentLine handles that value.
            int rowIndex = GetCheckListUdoRowNum(form, checkListMtxRowNum);
            try
            {
                IMaintenanceOrder maintenenceOrder = PF.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, PF.Core.ObjectTypes.ProcessOrder);
                maintenenceOrder.LoadFromForm(form);
                maintenenceOrder.Checklists.SetCurrentLine(rowIndex);
                var taskLineNum = maintenenceOrder.Checklists.U_TaskLineNum;
                // Returns -1 when no task carries the checklist's task line number.
                return maintenenceOrder.Tasks.ToList().FindIndex(x => x.U_LineNum == taskLineNum);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #region RouteTask
        [Log(AttributePriority = 2)]
        internal static int GetMaintenanceOrderUdoRowNum(SAPbouiCOM.Form form, int routeTasksMtxRowNum)
        {
            int rowIndex = GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, routeTasksMtxRowNum);
            // Skips loading the document when the route task row was not found.
            if (rowIndex > -1)
            {
                try
                {
                    IMaintenanceOrder maintenenceOrder = PF.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, PF.Core.ObjectTypes.ProcessOrder);
                    maintenenceOrder.LoadFromForm(form);
                    maintenenceOrder.RouteTasks.SetCurrentLine(rowIndex);
                    var mainOrderLineNo = maintenenceOrder.RouteTasks.U_MainOrderLineNo;
                    // Matches on the route task's main order line number, so the result indexes
                    // RouteMaintenanceOrders rather than RouteTasks.
                    return maintenenceOrder.RouteMaintenanceOrders.ToList().FindIndex(x => x.U_LineNum == mainOrderLineNo);
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }
        #endregion
    }
}
