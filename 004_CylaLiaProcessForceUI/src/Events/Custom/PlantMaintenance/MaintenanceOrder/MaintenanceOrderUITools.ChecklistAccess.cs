/*
 * Sets which cells of the maintenance order's checklist matrix can be edited, row by row, based on
 * the order status and each row's checkpoint type. SetColumnsAccessOnCheckpointListMatrix walks a
 * data table's rows and asks GetChecklistPropertiesCells for each row's cell list with editable
 * flags. It gathers these into one CommonSetting XML document and applies it to the matrix in a
 * single call. Column positions come from index objects cached in FormDataHolder under the form's
 * UniqueID. SetMatrixColumnIndexes builds them when they are first needed, so its resource keys
 * must match the ones the readers use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using System.Xml.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using static CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrder.MaintenanceOrderForm.Controls.TasksChecklist;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// Builds column-index objects for both the current checklist matrix ("CheckMtx") and the
        /// route checklist matrix ("RouteCheck"), and stores each under its own key for this form.
        /// The key "curentChecklistColumnIndexes" must stay spelled exactly as the readers below
        /// spell it.
        /// </summary>
        static void SetMatrixColumnIndexes(Form form)
        {
            var items = form.Items;

            Item itemChecklistMatrix = items.Item("CheckMtx");
            Item itemRouteChecklistMatrix = items.Item("RouteCheck");

            dynamic checklistMatrix = itemChecklistMatrix.Specific;
            dynamic routeChecklistMatrix = itemRouteChecklistMatrix.Specific;

            // The finally block releases the matrices, the items and the collection even when
            // building an index object throws.
            try
            {
                Forms.Custom.PlantMaintenance.MaintenanceOrder.MaintenanceOrderForm.Controls.TasksChecklist.CurrentChecklist.Columns.ColumnIndexes columnsIndex = new Forms.Custom.PlantMaintenance.MaintenanceOrder.MaintenanceOrderForm.Controls.TasksChecklist.CurrentChecklist.Columns.ColumnIndexes(checklistMatrix);
                FormDataHolder.SetResource(form.UniqueID, "curentChecklistColumnIndexes", columnsIndex);

                Forms.Custom.PlantMaintenance.MaintenanceOrder.MaintenanceOrderForm.Controls.Route.TasksChecklist.CurrentChecklist.Columns.ColumnIndexes routeColumnsIndex = new Forms.Custom.PlantMaintenance.MaintenanceOrder.MaintenanceOrderForm.Controls.Route.TasksChecklist.CurrentChecklist.Columns.ColumnIndexes(routeChecklistMatrix);
                FormDataHolder.SetResource(form.UniqueID, "routeChecklistColumnIndexes", routeColumnsIndex);
            }
            finally
            {
                Memory.ReleaseComObject(routeChecklistMatrix, checklistMatrix, itemRouteChecklistMatrix, itemChecklistMatrix, items);
            }
        }


        /// <summary>
        /// Returns a "Cells" element with one "Cell" for each name in AccessControledCells. Each
        /// cell carries its matrix column number and editable=false when its name is in the locked
        /// list built below. For example, status Planned with type Counter locks only "Done" and
        /// "MeterType", and every other controlled column stays editable.
        /// </summary>
        static XElement GetChecklistPropertiesCells(Form form, API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus maintenanceOrderStatus, API.Documents.PlantMaintenance.Common.CheckpointType checkpointType)
        {
            XElement cells = new XElement("Cells");

            dynamic columnsIndexes = FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");
            // When no cached indexes exist yet for this form, both matrices are indexed once and
            // the lookup is retried.
            if (columnsIndexes == null)
            {
                SetMatrixColumnIndexes(form);
                columnsIndexes = FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");
            }

            List<string> controledColumns = Forms.Custom.PlantMaintenance.MaintenanceOrder.MaintenanceOrderForm.Controls.TasksChecklist.CurrentChecklist.Columns.AccessControledCells;

            List<string> cellsWithAccessDependency = new List<string>();

            // Open statuses lock "Done" plus columns that depend on the checkpoint type. Done and
            // Closed lock a fixed, larger set of columns. Any other status locks nothing, which
            // leaves every controlled cell editable.
            switch (maintenanceOrderStatus)
            {
                case API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.NotPlanned:
                case API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.Planned:
                case API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.InProgress:
                case API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.ReleasedForExecution:
                case API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.OnHold:
                    cellsWithAccessDependency.Add("Done");

                    // A checkpoint type that is not listed here adds nothing more, so only "Done"
                    // is locked.
                    switch (checkpointType)
                    {
                        case API.Documents.PlantMaintenance.Common.CheckpointType.Meter:
                        case API.Documents.PlantMaintenance.Common.CheckpointType.Insert:
                        case API.Documents.PlantMaintenance.Common.CheckpointType.Aspect:
                        case API.Documents.PlantMaintenance.Common.CheckpointType.Signals:
                            cellsWithAccessDependency.Add("MeterType");
                            cellsWithAccessDependency.Add("AspctPoint");
                            cellsWithAccessDependency.Add("MethodCode");
                            cellsWithAccessDependency.Add("Condition");
                            break;
                        case API.Documents.PlantMaintenance.Common.CheckpointType.Question:
                            cellsWithAccessDependency.Add("AspctPoint");
                            cellsWithAccessDependency.Add("MethodCode");
                            cellsWithAccessDependency.Add("Condition");
                            break;
                        case API.Documents.PlantMaintenance.Common.CheckpointType.Counter:
                            cellsWithAccessDependency.Add("MeterType");
                            break;
                    }
                    
                    break;
                case API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.Done:
                case API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.Closed:
                    cellsWithAccessDependency.Add("Done");
                    cellsWithAccessDependency.Add("Sequence");
                    cellsWithAccessDependency.Add("Type");
                    cellsWithAccessDependency.Add("CheckCode");
                    cellsWithAccessDependency.Add("MICode");
                    cellsWithAccessDependency.Add("CheckScope");
                    cellsWithAccessDependency.Add("MeterType");
                    cellsWithAccessDependency.Add("EntryType");
                    cellsWithAccessDependency.Add("PhsMICode");
                    cellsWithAccessDependency.Add("EMReading");
                    cellsWithAccessDependency.Add("AspctPoint");
                    cellsWithAccessDependency.Add("AspPoDescr");
                    cellsWithAccessDependency.Add("MethodCode");
                    cellsWithAccessDependency.Add("Condition");
                    break;
                default:
                    break;
            }


            foreach (string cell in controledColumns)
            {
                // Only names in AccessControledCells produce output, so a locked name missing from
                // that list has no effect.
                bool isEditable = !cellsWithAccessDependency.Contains(cell);
                // Columns[cell] is resolved through the dynamic index object, which maps a column
                // name to the matrix column number.
                cells.Add(new XElement("Cell", new object[]
                {
                    new XAttribute("colNum", columnsIndexes.Columns[cell]),
                    new XAttribute("editable", isEditable)
                }));
            }

            return cells;
        }

        /// <summary>
        /// Acts only on forms of type "DORBEFEN_MainOrd" and only when a data table is given. In
        /// every other case it does nothing. Exceptions are reported through
        /// ExceptionHandler.RegisterError instead of being passed to the caller.
        /// </summary>
        internal static void SetColumnsAccessOnCheckpointListMatrix(Form form, API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus maintenanceOrderStatus, DataTable dataTable)
        {
            try
            {
                if (form.TypeEx == "DORBEFEN_MainOrd" && dataTable != null)
                {
                    var items = form.Items;

                    Item itemChecklistMatrix = items.Item("CheckMtx");
                    Matrix checklistMatrix = itemChecklistMatrix.Specific as Matrix;

                    var commonSetting = checklistMatrix.CommonSetting;

                    XElement xCommonSetting = new XElement("CommonSetting");
                    XElement xRows = new XElement("Rows");
                    xCommonSetting.Add(xRows);

                    try
                    {
                        // The form is frozen while the rows are processed and is unfrozen in the
                        // finally block, even if a conversion or the XML update fails.
                        form.Freeze(true);
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            // Each row's "Type" value is run through CheckpointTypeConverter and
                            // then cast to the enum, and that type selects which columns are
                            // locked for the row.
                            API.Documents.PlantMaintenance.Common.CheckpointType type = (API.Documents.PlantMaintenance.Common.CheckpointType)API.Documents.PlantMaintenance.Common.CheckpointTypeConverter.Convert(dataTable.GetValue("Type", i));

                            // Table row i is written as matrix row i + 1, so the first table row
                            // (i = 0) becomes rowNum 1. This relies on the table rows being in the
                            // same order as the matrix rows.
                            XElement xRow = new XElement("Row", new XAttribute("rowNum", i + 1));

                            // Runs once for each row. After the first call, the cached column
                            // indexes are reused instead of being rebuilt.
                            XElement propertiesCells = GetChecklistPropertiesCells(form, maintenanceOrderStatus, type);
                            xRow.Add(propertiesCells);
                            xRows.Add(xRow);
                        }
                        // All rows go to the matrix in one UpdateFromXML call, as a CommonSetting
                        // document with Rows, Row and Cells elements.
                        commonSetting.UpdateFromXML(xCommonSetting.ToString());
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(commonSetting, checklistMatrix, itemChecklistMatrix, items);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
