/*
 * Sets which cells of the route checklist matrix each row may edit, based on that row's checkpoint
 * type. For every data table row, the checkpoint type is converted and turned into a Cells element
 * marking each access-controlled column editable or not. All rows are gathered into one
 * CommonSetting XML document and applied in a single update while the form is frozen. Column
 * positions come from a per-form resource that is filled on first use.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrder;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        public MaintenanceOrderUITools() : base()
        {
        }

        /// <summary>
        /// Access-controlled columns that appear in the type's locked list get editable=false, and
        /// every other access-controlled column gets editable=true.
        /// </summary>
        private static XElement GetRouteChecklistPropertiesCells(Form form, CheckpointType checkpointType)
        {
            XElement cells = new XElement("Cells");
            dynamic headerCellIndexes = FormDataHolder.GetResource(form.UniqueID, "routeChecklistColumnIndexes");
            if (headerCellIndexes == null)
            {
                // When the per-form index resource is missing, SetMatrixColumnIndexes is called
                // and the resource is read again, so later calls reuse it.
                SetMatrixColumnIndexes(form);
                headerCellIndexes = FormDataHolder.GetResource(form.UniqueID, "routeChecklistColumnIndexes");
            }

            List<string> falseColumns = MaintenanceOrderForm.Controls.Route.TasksChecklist.CurrentChecklist.Columns.AccessControledCells;
            List<string> trueColumns = new List<string>();

            trueColumns.Add("Done");
            trueColumns.Add("AspctPoint");
            // Done and AspctPoint are always locked. For example, Subtitle also locks MeterType
            // and EntryType, and PointPhoto also locks Aspect and PointType. Types not listed lock
            // only the first two.
            switch (checkpointType)
            {
                case CheckpointType.PointMetrical:
                case CheckpointType.PointMetricalPhoto:
                case CheckpointType.PointTextual:
                case CheckpointType.PointTextualPhoto:
                    trueColumns.Add("MeterType");
                    trueColumns.Add("EntryType");
                    trueColumns.Add("Aspect");
                    trueColumns.Add("PointType");
                    break;
                case CheckpointType.PointPhoto:
                    trueColumns.Add("Aspect");
                    trueColumns.Add("PointType");
                    break;
                case CheckpointType.Subtitle:
                    trueColumns.Add("MeterType");
                    trueColumns.Add("EntryType");
                    break;
            }

            foreach (string id in falseColumns)
            {
                // Columns outside the access-controlled list are never written, so their settings
                // stay unchanged.
                bool editableCell = !trueColumns.Contains(id);
                cells.Add(new XElement("Cell",
                    new XAttribute("colNum", headerCellIndexes.Columns[id]),
                    new XAttribute("editable", editableCell)));
            }
            return cells;
        }

        internal static void SetColumnsAccessOnRouteCheckpointListMatrix(Form form, DataTable dataTable)
        {
            try
            {
                // Other form types or a null table leave the matrix untouched.
                if (form.TypeEx == "DORBEFEN_MainOrd" && dataTable != null)
                {
                    var items = form.Items;
                    Item item = items.Item("RouteCheck");
                    Matrix matrix = item.Specific as Matrix;

                    var commonSettings = matrix.CommonSetting;
                    XElement xCommonSettings = new XElement("CommonSetting");
                    XElement xRows = new XElement("Rows");
                    xCommonSettings.Add(xRows); 
                    try
                    {
                        // Freezing stops the form from redrawing on every change, and the finally
                        // block always unfreezes it, even if an update fails.
                        form.Freeze(true);
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        CheckpointType checkpointUpdateType = CheckpointTypeConverter.Convert(dataTable.GetValue("Type", i));
                        XElement xRow = new XElement("Row",
                           new XAttribute("rowNum", i + 1));
                            XElement cells = GetRouteChecklistPropertiesCells(form, checkpointUpdateType);
                        xRow.Add(cells);
                        xRows.Add(xRow);
                    }


                    commonSettings.UpdateFromXML(xCommonSettings.ToString());
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The COM wrappers obtained above are released here once the update is
                        // done.
                        Memory.ReleaseComObject(commonSettings, matrix, item, items);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are registered and reported rather than rethrown to the event caller.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
