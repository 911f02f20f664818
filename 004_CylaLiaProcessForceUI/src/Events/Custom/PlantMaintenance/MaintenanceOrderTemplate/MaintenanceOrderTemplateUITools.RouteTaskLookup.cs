/*
 * Maps a row picked in one of the form's route matrices to the index of the matching line in the
 * maintenance order template document, for the caller to use as the UDO row to delete. Each method
 * reads the route data table bound to the form, loads a fresh template document from the form,
 * reads the line number stored in the picked row and searches a route collection of the document
 * for a line with that number. Failures inside this lookup yield -1, and the COM objects fetched
 * along the way are released before returning.
 */
using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// returns UDO row number to delete
        /// </summary>
        internal static int GetRouteTeplatesUdoRowNum(Form form, int taskMtxRowNumber)
        {
            // Declared before the try so the finally block below can release whichever objects
            // were fetched.
            Items items;
            Item item;
            Matrix matrix;
            DataSource dataSource;
            DataTables dataTablesUdo;
            DataTable dataTableUdo;
            DataRows dataRowsUdo;
            try
            {
                items = form.Items;
                item = items.Item("RouteTasks");
                matrix = item.Specific as Matrix;
                dataSource = form.DataSources;
                dataTablesUdo = dataSource.DataTables;
                dataTableUdo = dataTablesUdo.Item("RouteTasks");
                dataRowsUdo = dataTableUdo.Rows;
                try
                {
                    // The document is built from the form's current state, so the returned index
                    // follows the order of the document's RouteTemplates collection.
                    IMaintenanceOrderTemplate document = (IMaintenanceOrderTemplate)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_MaintenanceOrderTemplate);
                    document.LoadFromForm(form);
                    int count = dataRowsUdo.Count;
                    // Matrix rows count from 1 and data table rows from 0, so matrix row 3 reads
                    // the TemplateLineNo of data table row 2.
                    int lineNo = dataTableUdo.GetValue("TemplateLineNo", taskMtxRowNumber - 1);
                    // FindIndex gives the zero-based position of the first template whose
                    // U_LineNum matches, or -1 when none does; with line numbers 1, 2 and 5 and
                    // lineNo 5 the result is 2.
                    return document.RouteTemplates.ToList().FindIndex(x => x.U_LineNum == lineNo);
                }
                catch (Exception)
                {
                    // A failed load or read returns the same -1 as "no match", so callers cannot
                    // tell the two apart.
                    return -1;
                }
                finally
                {
                    // Releases in the reverse order of fetching and runs on every return path.
                    Memory.ReleaseComObject(dataRowsUdo);
                    Memory.ReleaseComObject(dataTableUdo);
                    Memory.ReleaseComObject(dataTablesUdo);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// returns UDO row number to delete
        /// </summary>
        internal static int GetRouteTasksUdoRowNumFromRouteTaskMatrix(Form form, int routeTasksMtxRowNum)
        {
            Items items;
            Item item;
            Matrix matrix;
            DataSource dataSource;
            DataTables dataTablesUdo;
            DataTable dataTableUdo;
            DataRows dataRowsUdo;
            try
            {
                items = form.Items;
                item = items.Item("RouteTasks");
                matrix = item.Specific as Matrix;
                dataSource = form.DataSources;
                dataTablesUdo = dataSource.DataTables;
                dataTableUdo = dataTablesUdo.Item("RouteTasks");
                dataRowsUdo = dataTableUdo.Rows;
                try
                {
                    // With 4 data table rows, matrix row 5 returns -1 before any document is
                    // loaded, while row 4 passes and reads data table row 3.
                    if (dataTableUdo.Rows.Count < routeTasksMtxRowNum)
                        return -1;
                    IMaintenanceOrderTemplate document = (IMaintenanceOrderTemplate)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_MaintenanceOrderTemplate);
                    document.LoadFromForm(form);
                    // The route task row stores TaskLineNo, matched against the document's
                    // RouteTasks lines rather than its route templates.
                    int taskLineNo = dataTableUdo.GetValue("TaskLineNo", routeTasksMtxRowNum - 1);
                    return document.RouteTasks.ToList().FindIndex(x => x.U_LineNum == taskLineNo);
                }
                catch (Exception)
                {
                    // Any exception from loading the document or reading the cell ends here as -1.
                    return -1;
                }
                finally
                {
                    Memory.ReleaseComObject(dataRowsUdo);
                    Memory.ReleaseComObject(dataTableUdo);
                    Memory.ReleaseComObject(dataTablesUdo);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// returns UDO row number to delete
        /// </summary>
        internal static int GetRouteTasksUdoRowNumFromRouteChecklistMatrix(Form form, int routeChecklisMtxRowNum)
        {
            Items items;
            Item item;
            Matrix matrix;
            DataSource dataSource;
            DataTables dataTablesUdo;
            DataTable dataTableUdo;
            DataRows dataRowsUdo;
            try
            {
                items = form.Items;
                // Uses the RouteCheck matrix and data table, but the result is still an index in
                // RouteTasks, found through the TaskLineNo each checklist row carries.
                item = items.Item("RouteCheck");
                matrix = item.Specific as Matrix;
                dataSource = form.DataSources;
                dataTablesUdo = dataSource.DataTables;
                dataTableUdo = dataTablesUdo.Item("RouteCheck");
                dataRowsUdo = dataTableUdo.Rows;
                try
                {
                    // Same bound check as for route tasks, here against the checklist data table's
                    // row count.
                    if (dataTableUdo.Rows.Count < routeChecklisMtxRowNum)
                        return -1;
                    IMaintenanceOrderTemplate document = (IMaintenanceOrderTemplate)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_MaintenanceOrderTemplate);
                    document.LoadFromForm(form);
                    int taskLineNo = dataTableUdo.GetValue("TaskLineNo", routeChecklisMtxRowNum - 1);
                    // Checklist rows that carry the same TaskLineNo all resolve to the same route
                    // task index.
                    return document.RouteTasks.ToList().FindIndex(x => x.U_LineNum == taskLineNo);
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    // Released here so the early -1 return and the exception path also free the
                    // COM objects.
                    Memory.ReleaseComObject(dataRowsUdo);
                    Memory.ReleaseComObject(dataTableUdo);
                    Memory.ReleaseComObject(dataTablesUdo);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception ex) { throw; }
        }
    }
}
