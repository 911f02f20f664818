/*
 * Maps a row picked in one of the form's matrices to the index of the matching row in a
 * maintenance order template's child collections. Each lookup builds a new template through the
 * factory, fills it from the form with LoadFromForm, and then finds the index whose U_LineNum
 * equals a key taken from the form or from a linked row. GetTaskUdoRowNum builds on
 * GetCheckListUdoRowNum, and GetTemplatesUdoRowNum builds on
 * GetRouteTasksUdoRowNumFromRouteTaskMatrix. Errors inside a lookup make it return -1.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using System;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [Log]
    internal partial class MaintenanceOrderTemplateUITools
    {
        internal static int GetCheckListUdoRowNum(Form form, int checkListMtxRowNumber)
        {
            try
            {
                Items items = form.Items;
                Item checkListMtxItem = items.Item("CheckMtx");
                Matrix checkListMtx = checkListMtxItem.Specific as Matrix;

                DataSource dataSources = form.DataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable dt_Checklist = dataTables.Item("Checklist");
                var checkListRows = dt_Checklist.Rows;

                try
                {
                    IMaintenanceOrderTemplate orderTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                    orderTemplate.LoadFromForm(form);

                    // Matrix rows count from 1 and data table rows from 0, so matrix row 3 reads
                    // LineNo from table row 2; if that LineNo is 7 and the checklist at index 4
                    // has U_LineNum 7, the method returns 4.
                    int lineNo = dt_Checklist.GetValue("LineNo", checkListMtxRowNumber - 1);
                    int taskRowNumber = orderTemplate.Checklists.ToList().FindIndex(x => x.U_LineNum == lineNo);
                    // When no checklist row has that LineNo, the index of the last filled
                    // checklist row is returned instead; any exception during this search is
                    // caught below and gives -1.
                    if (taskRowNumber < 0)
                    {
                        var lastFilledLine = orderTemplate.Checklists.LastOrDefault(x => (x as ChildBeans).IsRowFilled()).U_LineNum;
                        taskRowNumber = orderTemplate.Checklists.ToList().FindIndex(x => x.U_LineNum == lastFilledLine);
                    }
                    return taskRowNumber;
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    // The COM wrappers are released in finally, so they are freed on the success
                    // path and on the -1 path alike.
                    Memory.ReleaseComObject(checkListRows);
                    Memory.ReleaseComObject(dt_Checklist);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(checkListMtx);
                    Memory.ReleaseComObject(checkListMtxItem);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack, so callers see errors from reading the form's
                // items and data sources rather than -1.
                throw;
            }            
        }
        internal static int GetTaskUdoRowNum(Form form, int checkListMtxRowNum)
        {
            try
            {
                // The checklist index picks the current checklist line, whose U_TaskLineNum is
                // then matched against each task's U_LineNum.
                var taskLineNum = GetCheckListUdoRowNum(form, checkListMtxRowNum);
                try
                {
                    IMaintenanceOrderTemplate orderTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                    orderTemplate.LoadFromForm(form);
                    orderTemplate.Checklists.SetCurrentLine(taskLineNum);
                    int id = orderTemplate.Checklists.U_TaskLineNum;
                    return orderTemplate.Tasks.ToList().FindIndex(x => x.U_LineNum == id);
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        internal static int GetTemplatesUdoRowNum(Form form, int routeTasksMtxRowNum)
        {
            try
            {
                var routeTasksLineNum = GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, routeTasksMtxRowNum);
                // Only a found route task row (0 or more) is followed to its template; otherwise
                // the result is -1.
                if (routeTasksLineNum > -1)
                {
                    try
                    {
                        IMaintenanceOrderTemplate orderTemplate = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                        orderTemplate.LoadFromForm(form);
                        orderTemplate.RouteTasks.SetCurrentLine(routeTasksLineNum);
                        // U_TemplateLineNo on the route task links it to the route template row
                        // with the same U_LineNum.
                        int id = orderTemplate.RouteTasks.U_TemplateLineNo;
                        return orderTemplate.RouteTemplates.ToList().FindIndex(x => x.U_LineNum == id);
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
                return -1;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
