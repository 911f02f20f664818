/*
 * Writes the choice made in a data selector back into the maintenance order screen and empties its
 * route grids. OnDataSelectionAfter takes the first picked row and uses the shared
 * DataSelectorType and DataSelectorRowNo to pick the target. Grid lists go through SetGridRow into
 * the form's data tables. Order line lists go into an order object loaded from the form and then
 * written back. Every pass ends by disposing the selector and resetting DataSelectorRowNo to -1.
 * ClearCurrentTablesAndMatrixes is the static cleanup the data handler calls after an add or a
 * load.
 */
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderEventHandler
    {
        /// <summary>
        /// Empties the route lines shown for the chosen route template (as the template screen's handler does): its
        /// route tasks, route checklist, materials and tools; and the checklist of the task shown.
        /// </summary>
        internal static void ClearCurrentTablesAndMatrixes(Form form)
        {
            // Each call pairs a data table with its grid. Here the Checklist table feeds the
            // CheckMtx grid; in the four calls below the table and the grid share a UID.
            Schedule.ScheduleEventHandler.ClearDataTable(form, "Checklist", "CheckMtx");
            Schedule.ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
            Schedule.ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
            Schedule.ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
            Schedule.ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    // The pick in the data selectors that the order's choose-from-list handler (MaintenanceOrderEventHandler.cs)
    // opens: no file of the first commit holds this handler's OnDataSelectionAfter. Written as the task, schedule
    // and maintainable item handlers take theirs: the first row picked goes into the row the list was opened
    // from (DataSelectorType, DataSelectorRowNo); the route template picked goes through GetTemplateData (.HANA,
    // which had no caller), as the schedule's does.
    internal partial class MaintenanceOrderEventHandler
    {
        /// <summary>
        /// The picked rows arrive keyed in a SortedList, and each row maps the selector's column
        /// names to values.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Returns when no selector is held or the form is not a maintenance order, so
            // selections made on other screens are ignored.
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid) || ConnectionHolder.Application.Forms.Item(FormUid).TypeEx != "DORBEFEN_MainOrd")
                return;
            Form form = ConnectionHolder.Application.Forms.Item(FormUid);
            try
            {
                // Frozen so several cell writes redraw once; the finally block unfreezes on every
                // path, including the early return in the default case.
                form.Freeze(true);
                // Needs at least one picked row with columns and a row number. With nothing
                // picked, or DataSelectorRowNo still -1, nothing is written, but the finally block
                // still disposes the selector.
                if (data.Count > 0 && data[data.Keys[0]].Count > 0 && DataSelectorRowNo >= 0)
                {
                    // Keys[0] is the smallest key of the sorted list, so only the first row of a
                    // multiple selection is used.
                    var picked = data[data.Keys[0]];
                    // DataSelectorType holds the UID of the list that opened the selector. It
                    // decides both the target column and the picked column read.
                    switch (DataSelectorType)
                    {
                        // The checklist and route grids show the form's data tables; the grid's rows go into
                        // the order when it is pressed (UpdateUdoFromVirtualGrids, LoadRouteMaterials/Tools).
                        case "CFL_CheckListCondition":
                            // Indexing a missing column name throws KeyNotFoundException, which
                            // the catch below reports.
                            SetGridRow(form, "CheckMtx", "Checklist", "Condition", picked["U_Condition"]);
                            break;
                        case "CFL_CheckListMethodCode":
                            SetGridRow(form, "CheckMtx", "Checklist", "MethodCode", picked["U_MethodCode"]);
                            break;
                        case "CFL_CheckListAspPoints":
                            // Two column/value pairs: the aspect point's id and its description
                            // are written into the same row.
                            SetGridRow(form, "CheckMtx", "Checklist", "AspectPointId", picked["U_AspectPointId"], "AspectPointDescription", picked["U_Description"]);
                            break;
                        case "CFLTemplateMainOrder":
                            SetGridRow(form, "CheckMtx", "Checklist", "TemplateMO", picked["Code"]);
                            break;
                        case "CFL_RouteCheckListAspects":
                            SetGridRow(form, "RouteCheck", "RouteCheck", "Aspect", picked["U_Aspect"], "AspectDescription", picked["U_AspectDescription"]);
                            break;
                        case "CFL_RouteCheckListPointTypes":
                            SetGridRow(form, "RouteCheck", "RouteCheck", "PointType", picked["U_PointType"], "PointTypeDescription", picked["U_PointTypeDescription"]);
                            break;
                        case "CFLRouteTemplateMainOrder":
                            SetGridRow(form, "RouteCheck", "RouteCheck", "TemplateMO", picked["Code"]);
                            break;
                        case "CFL_RouteMaterialsMICodes":
                            SetGridRow(form, "CurrMat", "CurrMat", "MICode", picked["Code"], "MIName", picked["U_Description"]);
                            break;
                        case "CFL_RouteToolsMICodes":
                            SetGridRow(form, "CurrTools", "CurrTools", "MICode", picked["Code"], "MIName", picked["U_Description"]);
                            break;
                        case "CFL_RouteMaterialsRevCodes":
                            SetGridRow(form, "CurrMat", "CurrMat", "RevCode", picked["U_Code"]);
                            break;
                        case "CFL_RouteToolsRevCodes":
                            SetGridRow(form, "CurrTools", "CurrTools", "RevCode", picked["U_Code"]);
                            break;
                        // The material and tool lines are the order's own lines (DORBEFEN_MTR3, DORBEFEN_MTR4); a route
                        // line (DORBEFEN_MTR8) takes the picked order's DocEntry, which its MODoc column shows.
                        case "CFL_MatListMICode":
                        case "CFL_MaterialsRevCodes":
                        case "CFL_ToolMICode":
                        case "CFL_ToolsRevCodes":
                        case "CFL_RouteTempCode":
                        case "CFL_RouteMainOrders":
                            {
                                // These lists edit the order's own lines, so the whole order is
                                // read from the form, one line is changed, and the order is
                                // written back.
                                IMaintenanceOrder udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                udo.LoadFromForm(form, true);
                                switch (DataSelectorType)
                                {
                                    case "CFL_MatListMICode":
                                        // Moves the materials collection to the row the list was
                                        // opened from before its fields are set.
                                        udo.Materials.SetCurrentLine(DataSelectorRowNo);
                                        udo.Materials.U_MICode = (string)picked["Code"];
                                        udo.Materials.U_MIName = (string)picked["U_Description"];
                                        break;
                                    case "CFL_MaterialsRevCodes":
                                        udo.Materials.SetCurrentLine(DataSelectorRowNo);
                                        udo.Materials.U_RevisionCode = (string)picked["U_Code"];
                                        break;
                                    case "CFL_ToolMICode":
                                        udo.Tools.SetCurrentLine(DataSelectorRowNo);
                                        udo.Tools.U_MICode = (string)picked["Code"];
                                        udo.Tools.U_MIName = (string)picked["U_Description"];
                                        break;
                                    case "CFL_ToolsRevCodes":
                                        udo.Tools.SetCurrentLine(DataSelectorRowNo);
                                        udo.Tools.U_RevisionCode = (string)picked["U_Code"];
                                        break;
                                    case "CFL_RouteTempCode":
                                        // Fills the order at that row from the chosen route
                                        // template. The material list sources are then emptied and
                                        // the template combo is rebuilt from the changed order.
                                        GetTemplateData((string)picked["Code"], udo, DataSelectorRowNo);
                                        ClearMaterialListDataSourcess(form);
                                        LoadMaterialTemplatesComboValues(form, udo);
                                        break;
                                    case "CFL_RouteMainOrders":
                                        udo.RouteMaintenanceOrders.SetCurrentLine(DataSelectorRowNo);
                                        // DocEntry is taken through ToString, so any value type
                                        // the selector returns becomes the text that U_MO holds.
                                        udo.RouteMaintenanceOrders.U_MO = picked["DocEntry"].ToString();
                                        break;
                                }
                                // Writes the changed order back, so the form shows the new line
                                // values.
                                udo.LoadToForm(form);
                                break;
                            }
                        default:
                            // Unknown list types leave the form unchanged; the finally block still
                            // releases the selector.
                            return;
                    }
                    // A saved form (OK mode) is switched to update mode so the change can be
                    // saved. Add mode is left as it is.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception err)
            {
                // The error is reported and not rethrown; the cleanup below still runs.
                ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                form.Freeze(false);
                // Releasing the selector form and holder makes the next list open fresh. The
                // IsNullOrEmpty check at the top also skips events that arrive after this.
                DataSelectorForm.Dispose();
                DataSelectorHolder.Dispose();
                Memory.ReleaseComObject(form);
                // Reset to -1 so a later selection without a row number fails the >= 0 check.
                DataSelectorRowNo = -1;
            }
        }

        /// <summary>
        /// Writes column/value pairs into row DataSelectorRowNo of a grid's data table and shows them in the grid.
        /// </summary>
        private static void SetGridRow(Form form, string matrixUid, string dataTableUid, params object[] columnsAndValues)
        {
            // Each COM wrapper taken here is released in the finally block, in one call.
            Items items = form.Items;
            Item item = items.Item(matrixUid);
            Matrix matrix = item.Specific as Matrix;
            DataSources dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item(dataTableUid);
            try
            {
                // Flushes first, so values typed in the grid but not yet in the table survive the
                // reload below.
                matrix.FlushToDataSource();
                // The arguments alternate column name and value, so the array has an even length.
                // For example ("MICode", code, "MIName", description) gives two SetValue calls on
                // row DataSelectorRowNo.
                for (int i = 0; i < columnsAndValues.Length; i += 2)
                    dataTable.SetValue((string)columnsAndValues[i], DataSelectorRowNo, columnsAndValues[i + 1]);
                // Reloads the grid from the table so the written values appear.
                matrix.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { dataTable, dataTables, dataSources, matrix, item, items });
            }
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        // The items whose change OnValidateAfter handles (its switch), as the task handler's constructor lists its own.
        public MaintenanceOrderEventHandler()
        {
            // The order's material and tool lines, the route material and tool grids, and four
            // header text boxes: the item UIDs whose changes OnValidateAfter handles.
            ItemsToValidate = new List<string> { "DORBEFEN_MTR3", "DORBEFEN_MTR4", "CurrMat", "CurrTools", "MoDurTbx", "HpDTbx", "SchStDtTbx", "SchStTmTbx" };
        }
    }
}
