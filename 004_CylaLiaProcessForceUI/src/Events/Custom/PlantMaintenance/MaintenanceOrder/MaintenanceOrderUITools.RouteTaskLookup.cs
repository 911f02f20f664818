using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// Gets the route teplates UDO row number.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="taskMtxRowNumber">The task MTX row number.</param>
        /// <returns>index</returns>
        internal static int GetRouteTeplatesUdoRowNum(SAPbouiCOM.Form form, int taskMtxRowNumber)
        {
            // The item and the data table are both named "RouteTasks". A renamed grid or table
            // ends in the catch block and a result of -1.
            SAPbouiCOM.Items _items = form.Items;
            SAPbouiCOM.Item _item = _items.Item("RouteTasks");
            SAPbouiCOM.Matrix _matrix = _item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource _dataSource = form.DataSources;
            SAPbouiCOM.DataTables _dataTables = _dataSource.DataTables;
            SAPbouiCOM.DataTable _dataTable = _dataTables.Item("RouteTasks");
            SAPbouiCOM.DataRows _dataRows = _dataTable.Rows;

            try
            {
                // The document is rebuilt from the form's current contents, so unsaved edits on
                // the screen are included in the line search.
                IMaintenanceOrder _doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                _doc.LoadFromForm(form);

                int _rowsCount = _dataRows.Count;

                // Matrix rows are 1-based and data table rows are 0-based, so matrix row 1 reads
                // table row 0. MainLineNo is matched against U_LineNum, not against the position
                // of the line.
                int _lineNo = _dataTable.GetValue("MainLineNo", (taskMtxRowNumber - 1));
                // FindIndex returns -1 when no RouteMaintenanceOrders line has this U_LineNum,
                // which keeps the same "not found" value as the catch block.
                int rowIndex = (_doc.RouteMaintenanceOrders.ToList()).FindIndex(x => x.U_LineNum == _lineNo);

                return rowIndex;
            }
            catch (System.Exception)
            {
                // Any failure, such as a missing column or a bad row index, is reported as -1, the
                // same value as "no line found".
                return -1;
            }
            finally
            {
                // The COM wrappers are released in the reverse order of how they were obtained,
                // and this runs on every return path. The matrix is fetched only so it can be
                // released here.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_items);
            }
        }

        /// <summary>
        /// Gets the route tasks UDO row number from route task matrix.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="routeTasksMtxRowNum">The route task MTX row number.</param>
        internal static int GetRouteTasksUdoRowNumFromRouteTaskMatrix(SAPbouiCOM.Form form, int routeTasksMtxRowNum)
        {
            SAPbouiCOM.Items _items = form.Items;
            SAPbouiCOM.Item _item = _items.Item("RouteTasks");
            SAPbouiCOM.Matrix _matrix = _item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource _dataSource = form.DataSources;
            SAPbouiCOM.DataTables _dataTables = _dataSource.DataTables;
            SAPbouiCOM.DataTable _dataTable = _dataTables.Item("RouteTasks");
            SAPbouiCOM.DataRows _dataRows = _dataTable.Rows;

            try
            {
                // A matrix row number past the data table's row count has no backing row, so it
                // yields -1 instead of a failed GetValue.
                if (_dataTable.Rows.Count < routeTasksMtxRowNum)
                {
                    return -1;
                }

                // A row of a route line's order (MainLineNo -1, outside add mode) is taken as that
                // order's task of the same position: matrix row 3 gives index 2.
                if (_dataTable.GetValue("MainLineNo", routeTasksMtxRowNum - 1) == -1)
                {
                    return routeTasksMtxRowNum - 1;
                }

                IMaintenanceOrder _doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                _doc.LoadFromForm(form);

                // The order's own route tasks (in add mode, and of a route line naming no order) are
                // not taken in the matrix row order, so the task's line number stored in the hidden
                // TaskLineNo column is used to find the line.
                int _taskLineNo = _dataTable.GetValue("TaskLineNo", routeTasksMtxRowNum - 1);

                var rowIndex = _doc.RouteTasks.ToList().FindIndex(x => x.U_LineNum == _taskLineNo);

                return rowIndex;
            }
            catch (System.Exception)
            {
                return -1;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_items);
            }
        }

        /// <summary>
        /// Gets the route tasks UDO row number from route checklist matrix.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="routeChecklistMtxRowNum">The route checklist MTX row number.</param>
        internal static int GetRouteTasksUdoRowNumFromRouteChecklistMatrix(SAPbouiCOM.Form form, int routeChecklistMtxRowNum)
        {
            SAPbouiCOM.Items _items = form.Items;
            SAPbouiCOM.Item _item = _items.Item("RouteCheck");
            SAPbouiCOM.Matrix _matrix = _item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource _dataSource = form.DataSources;
            SAPbouiCOM.DataTables _dataTables = _dataSource.DataTables;
            SAPbouiCOM.DataTable _dataTable = _dataTables.Item("RouteCheck");
            SAPbouiCOM.DataRows _dataRows = _dataTable.Rows;

            try
            {
                if (_dataTable.Rows.Count < routeChecklistMtxRowNum)
                {
                    return -1;
                }

                IMaintenanceOrder _doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                _doc.LoadFromForm(form);

                // A checklist row points to its parent task through TaskLineNo, so the returned
                // index is a RouteTasks position, not a checklist position.
                int _taskLineNo = _dataTable.GetValue("TaskLineNo", routeChecklistMtxRowNum - 1);

                var rowIndex = _doc.RouteTasks.ToList().FindIndex(x => x.U_LineNum == _taskLineNo);

                return rowIndex;
            }
            catch (System.Exception)
            {
                return -1;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_items);
            }
        }
    }
}
