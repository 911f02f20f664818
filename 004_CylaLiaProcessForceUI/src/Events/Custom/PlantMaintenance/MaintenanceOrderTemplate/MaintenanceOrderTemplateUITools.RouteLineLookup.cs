/*
 * Maps a 1-based matrix row on the maintenance order template form to the position of the matching
 * child line in the document's route materials, route tools or route checklist collection. Each
 * method reads the row's LineNo from the form data table that shares the matrix's item ID, loads a
 * new template document from the form, and searches the chosen collection for a line whose
 * U_LineNum equals it. Any exception gives -1, the same value FindIndex gives when nothing
 * matches. Every COM wrapper taken from the form is released in a finally block.
 */
using System;
using System.Linq;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// Returns the index in RouteMaterials, not the LineNo value itself, so callers can address
        /// the document's child collection directly.
        /// </summary>
        [Log]
        internal static int GetRouteMaterialsUdoRowNum(Form form, int routeMaterialsMtxRowNum)
        {
            Items form_Items = form.Items;
            Item form_RouteMat_Item = form_Items.Item("CurrMat");
            Matrix form_RouteMat_Matrix = form_RouteMat_Item.Specific as Matrix;

            // GET BND
            DataSources dataSrcs = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSrcs.DataTables;
            // The data table is looked up with the same ID as the matrix item, so the two must
            // stay named alike.
            SAPbouiCOM.DataTable routeMaterialsDt = dataTables.Item("CurrMat");
            SAPbouiCOM.DataRows routeMaterialsMtxDataTableRows = routeMaterialsDt.Rows;

            try
            {
                IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MOT_PRJ);
                // The document is built from the form on every call rather than reused, so each
                // lookup reflects what the form holds at that moment.
                udo.LoadFromForm(form);

                // Matrix rows count from 1 and data table rows from 0, so matrix row 3 reads data
                // table row 2; row 0 or a negative row throws and ends in -1.
                int lineNo = routeMaterialsDt.GetValue("LineNo", routeMaterialsMtxRowNum - 1);

                // FindIndex stops at the first match, so duplicate line numbers resolve to the
                // earliest line.
                return udo.RouteMaterials.ToList().FindIndex(x => x.U_LineNum == lineNo);
            }
            catch (Exception)
            {
                // Failures such as a missing column or an out-of-range row are reported as -1,
                // indistinguishable from no match.
                return -1;
            } 
            finally
            {
                // Releases run in the finally block, so they happen on the success, not-found and
                // exception paths alike.
                Memory.ReleaseComObject(routeMaterialsMtxDataTableRows);
                Memory.ReleaseComObject(routeMaterialsDt);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSrcs);
                Memory.ReleaseComObject(form_RouteMat_Matrix);
                Memory.ReleaseComObject(form_RouteMat_Item);
                Memory.ReleaseComObject(form_Items);
            }
        }

        /// <summary>
        /// Same lookup as GetRouteMaterialsUdoRowNum, but against the CurrTools matrix and data
        /// table and the RouteTools collection.
        /// </summary>
        [Log]
        internal static int GetRouteToolsUdoRowNum(Form form, int routeToolsMtxRowNum)
        {
            Items form_Items = form.Items;
            Item form_RouteTols_Item = form_Items.Item("CurrTools");
            Matrix form_RouteTols_Matrix = form_RouteTols_Item.Specific as Matrix;

            // GET BND
            DataSources dataSrcs = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSrcs.DataTables;
            // Despite its name, this variable holds the CurrTools table.
            SAPbouiCOM.DataTable routeMaterialsDt = dataTables.Item("CurrTools");
            SAPbouiCOM.DataRows routeMaterialsMtxDataTableRows = routeMaterialsDt.Rows;

            try
            {
                IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MOT_PRJ);
                udo.LoadFromForm(form);

                int lineNo = routeMaterialsDt.GetValue("LineNo", routeToolsMtxRowNum - 1);

                return udo.RouteTools.ToList().FindIndex(x => x.U_LineNum == lineNo);
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                Memory.ReleaseComObject(routeMaterialsMtxDataTableRows);
                Memory.ReleaseComObject(routeMaterialsDt);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSrcs);
                Memory.ReleaseComObject(form_RouteTols_Matrix);
                Memory.ReleaseComObject(form_RouteTols_Item);
                Memory.ReleaseComObject(form_Items);
            }
        }

        /// <summary>
        /// Like the materials and tools lookups, but when no line matches it falls back to the last
        /// checklist line that IsRowFilled reports as filled.
        /// </summary>
        [Log]
        internal static int GetRouteCheckListUdoRowNum(Form form, int routeCheckListMtxRowNumber)
        {
            Items form_Items = form.Items;
            Item form_RouteCheckList_Item = form_Items.Item("RouteCheck");
            Matrix form_RouteTols_Matrix = form_RouteCheckList_Item.Specific as Matrix;

            // GET BND
            DataSources dataSrcs = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSrcs.DataTables;
            SAPbouiCOM.DataTable routeCheckListDt = dataTables.Item("RouteCheck");
            SAPbouiCOM.DataRows routeCheckListMtxDataTableRows = routeCheckListDt.Rows;

            try
            {
                IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MOT_PRJ);
                udo.LoadFromForm(form);

                int lineNo = routeCheckListDt.GetValue("LineNo", routeCheckListMtxRowNumber - 1);

                var index = udo.RouteChecklists.ToList().FindIndex(x => x.U_LineNum == lineNo);
                if (index < 0)
                {
                    // If no line counts as filled, LastOrDefault returns null and reading
                    // U_LineNum throws, which the catch turns into -1.
                    lineNo = udo.RouteChecklists.LastOrDefault(x => (x as ChildBeans).IsRowFilled()).U_LineNum;
                    // Searching again by that line number finds its first occurrence, which can
                    // precede the last filled line if numbers repeat.
                    index = udo.RouteChecklists.ToList().FindIndex(x => x.U_LineNum == lineNo);
                }

                return index;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                Memory.ReleaseComObject(routeCheckListMtxDataTableRows);
                Memory.ReleaseComObject(routeCheckListDt);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSrcs);
                Memory.ReleaseComObject(form_RouteTols_Matrix);
                Memory.ReleaseComObject(form_RouteCheckList_Item);
                Memory.ReleaseComObject(form_Items);
            }
        }
    }
}
