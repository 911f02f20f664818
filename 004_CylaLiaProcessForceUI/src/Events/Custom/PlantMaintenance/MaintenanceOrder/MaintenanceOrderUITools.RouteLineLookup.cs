/*
 * Maps a row chosen in one of three maintenance order matrices (route materials, route tools,
 * route checklists) to the zero-based index of the matching line in the maintenance order business
 * object. Each method reads the LineNo column from the form's data table of the same name, loads a
 * new maintenance order object from the form, and returns the index of the first child line whose
 * U_LineNum equals that value. Any failure during the lookup yields -1. The checklist method
 * instead falls back to the last filled line when nothing matches.
 */
using System;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using Microsoft.CSharp.RuntimeBinder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// The matrix row number is 1-based; the result is an index into RouteMaterials, or -1 when
        /// no line matches or the lookup throws.
        /// </summary>
        internal static int GetRouteMaterialsUdoRowNum(SAPbouiCOM.Form form, int routeMaterialsMtxRowNum)
        {
            try
            {
                var items = form.Items;
                var routeMaterialsMtxItem = items.Item("CurrMat");
                var routeMaterialsMtx = routeMaterialsMtxItem.Specific as SAPbouiCOM.Matrix;
               

                var dataSources = form.DataSources;
                var dbDataSourceTables = dataSources.DataTables;
                var dbDatatable = dbDataSourceTables.Item("CurrMat");
                var rows = dbDatatable.Rows;

                int rowUdoNum;

                    try
                    {
                        // The order is created empty and then filled from the form, so the index
                        // refers to the form's current data, including unsaved edits.
                        IMaintenanceOrder routeMaterialsUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                        // The cast goes through object so it is checked at run time; if the object
                        // is not a UIUDOBean, the InvalidCastException is caught and the result is
                        // -1.
                        var form_BO = (UIUDOBean)(object)routeMaterialsUdo;
                        form_BO.LoadFromForm(form);

                        // Matrix rows start at 1 but data table rows start at 0, so matrix row 3
                        // reads data table row 2.
                        int lineNo = dbDatatable.GetValue("LineNo", routeMaterialsMtxRowNum-1);

                        // FindIndex gives -1 when no line has this number, and only the first
                        // match when numbers repeat.
                        rowUdoNum = routeMaterialsUdo.RouteMaterials.ToList().FindIndex(x => x.U_LineNum == lineNo);

                    }
                    catch (Exception)
                    {
                        rowUdoNum = -1;
                    }
                    finally
                    {
                        // Runs on success and on failure, releasing the COM objects in the reverse
                        // of the order they were taken from the form.
                        Memory.ReleaseComObject(rows);
                        Memory.ReleaseComObject(dbDatatable);
                        Memory.ReleaseComObject(dbDataSourceTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(routeMaterialsMtx);
                        Memory.ReleaseComObject(routeMaterialsMtxItem);
                        Memory.ReleaseComObject(items);
                    }
              
                return rowUdoNum;
            }
            catch (Exception exception)
            {
                // Only exceptions from the lookups outside the inner try reach here, such as a
                // missing item or data table; they are rethrown with their stack intact.
                throw;
            }
        }

        /// <summary>
        /// Works like the route materials lookup but uses the CurrTools matrix and data table and
        /// searches RouteTools.
        /// </summary>
        internal static int GetRouteToolsUdoRowNum(SAPbouiCOM.Form form, int routeToolsMtxRowNum)
        {
            try
            {
                var items = form.Items;
                var routeToolsMtxItem = items.Item("CurrTools");
                var routeToolsMtx = routeToolsMtxItem.Specific as SAPbouiCOM.Matrix;

                var dataSources = form.DataSources;
                var dbDataSourceTables = dataSources.DataTables;
                var dbDatatable = dbDataSourceTables.Item("CurrTools");
                var rows = dbDatatable.Rows;

                int rowUdoNum;

                    try
                    {
                        IMaintenanceOrder routeToolsUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                        var form_BO = (UIUDOBean)(object)routeToolsUdo;
                        form_BO.LoadFromForm(form);

                        int lineNo = dbDatatable.GetValue("LineNo", routeToolsMtxRowNum-1);

                        rowUdoNum = routeToolsUdo.RouteTools.ToList().FindIndex(x => x.U_LineNum == lineNo);
                    }
                    catch (Exception)
                    {
                        rowUdoNum = -1;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rows);
                        Memory.ReleaseComObject(dbDatatable);
                        Memory.ReleaseComObject(dbDataSourceTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(routeToolsMtx);
                        Memory.ReleaseComObject(routeToolsMtxItem);
                        Memory.ReleaseComObject(items);
                    }
                
                return rowUdoNum;
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Works like the other two lookups on RouteCheck, except that an unmatched LineNo falls
        /// back to the last filled checklist line.
        /// </summary>
        internal static int GetRouteCheckListUdoRowNum(SAPbouiCOM.Form form, int routeCheckListMtxRowNumber)
        {
            try
            {
                var items = form.Items;
                var routeCheckListMtxItem = items.Item("RouteCheck");
                var routeCheckListMtx = routeCheckListMtxItem.Specific as SAPbouiCOM.Matrix;

                var dataSources = form.DataSources;
                var dbDataSourceTables = dataSources.DataTables;
                var dbDatatable = dbDataSourceTables.Item("RouteCheck");
                var rows = dbDatatable.Rows;

                int rowUdoNum;

                try
                {
                    IMaintenanceOrder currentMaintenanceOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                    var form_BO = (UIUDOBean)(object)currentMaintenanceOrder;
                    form_BO.LoadFromForm(form);

                    int lineNo = dbDatatable.GetValue("LineNo", routeCheckListMtxRowNumber - 1);

                    rowUdoNum = currentMaintenanceOrder.RouteChecklists.ToList().FindIndex(x => x.U_LineNum == lineNo);

                    if (rowUdoNum < 0)
                    {
                        // If no line is filled, LastOrDefault returns null and reading U_LineNum
                        // throws, which the catch turns into -1.
                        lineNo = currentMaintenanceOrder.RouteChecklists.LastOrDefault(x => (x as ChildBeans).IsRowFilled()).U_LineNum;
                        // The index is looked up again by number, so with repeated numbers it can
                        // point to an earlier line than the one LastOrDefault picked.
                        rowUdoNum = currentMaintenanceOrder.RouteChecklists.ToList().FindIndex(x => x.U_LineNum == lineNo);

                    }

                }
                catch (Exception)
                {
                    rowUdoNum = -1;
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dbDatatable);
                    Memory.ReleaseComObject(dbDataSourceTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(routeCheckListMtx);
                    Memory.ReleaseComObject(routeCheckListMtxItem);
                    Memory.ReleaseComObject(items);
                }

                return rowUdoNum;
            }
            catch (Exception exception)
            {

                throw;
            }
        }
    }
}
