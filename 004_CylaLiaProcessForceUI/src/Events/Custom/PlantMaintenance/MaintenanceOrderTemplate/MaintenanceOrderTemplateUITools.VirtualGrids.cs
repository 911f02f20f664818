/*
 * Reloads checklist and route data from the form's matrices and describes which checklist cells
 * may be edited. UpdateUdoFromVirtualGrids reads the selected task, route and route task rows from
 * user data sources. For each valid selection it reloads the matching checklist, route tasks or
 * route checklist, with loadFromMatrix set. SetMatrixColumnIndexes caches column index maps for
 * the two checklist matrices per form in FormDataHolder. GetChecklistPropertiesCells fills that
 * cache on first use, then turns the map into a Cells XML element with an editable flag per
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Support.Constants;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.General;
using CylaLia.ProcessForce.API.Items;
using System.Xml.Linq;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using SAPbouiCOM;
using Controls = CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrderTemplate.MaintenanceOrderTemplateForm.Controls;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    internal partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// A selection value that is not a valid integer counts as -1, meaning no selection, so its
        /// load step is skipped. The three loads are independent: for example, TskSelRow "3" with
        /// the other two empty reloads only the checklist for row 3.
        /// </summary>
        internal static void UpdateUdoFromVirtualGrids(Form form)
        {
            DataSource source = form.DataSources;
            UserDataSources userDataSources = source.UserDataSources;

            var tskSelRow = userDataSources.Item("TskSelRow");
            var rOrdSelRow = userDataSources.Item("ROrdSelRow");
            var rTskSelRow = userDataSources.Item("RTskSelRow");
            try
            {
                int selRow = -1;
                if (!int.TryParse(tskSelRow.ValueEx, out selRow))
                    selRow = -1;

                int selRouteRow = -1;
                if (!int.TryParse(rOrdSelRow.ValueEx, out selRouteRow))
                    selRouteRow = -1;

                int selRouteTaskRow = -1;
                if (!int.TryParse(rTskSelRow.ValueEx, out selRouteTaskRow))
                    selRouteTaskRow = -1;


                if (selRow > -1)
                    LoadChecklist(form, selRow, loadFromMatrix:true);
                if (selRouteRow > -1)
                    LoadRouteTasks(form, selRouteRow, loadFromMatrix:true);
                if (selRouteTaskRow > -1)
                    LoadRouteChecklist(form, selRouteTaskRow, loadFromMatrix:true);
            }
            finally
            {
                // The data source wrappers are released in reverse order of acquisition, even when
                // a load throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rTskSelRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rOrdSelRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tskSelRow);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Builds column index maps from the checklist matrix (CheckMtx) and the route checklist
        /// matrix (RouteCheck). Both maps are stored under form.UniqueID, so each open form keeps
        /// its own.
        /// </summary>
        private static void SetMatrixColumnIndexes(Form form)
        {
            var items = form.Items;
            var checkMtx = items.Item("CheckMtx");
            var rtCheckMtx = items.Item("RouteCheck");
            dynamic defaultSpecificC = checkMtx.Specific;
            dynamic defaultSpecificRC = rtCheckMtx.Specific;

            try
            {
                var checklistColumnIndexes = new Forms.Custom.PlantMaintenance.MaintenanceOrderTemplate.MaintenanceOrderTemplateForm.Controls.TasksChecklist.CurrentChecklist.Columns.ColumnIndexes(defaultSpecificC);
                // This key must match, spelling included, the one read in
                // GetChecklistPropertiesCells.
                FormDataHolder.SetResource(form.UniqueID, "curentChecklistColumnIndexes", checklistColumnIndexes);

                var routeChecklistColumnIndexes = new Forms.Custom.PlantMaintenance.MaintenanceOrderTemplate.MaintenanceOrderTemplateForm.Controls.Route.TasksChecklist.CurrentChecklist.Columns.ColumnIndexes(defaultSpecificRC);
                FormDataHolder.SetResource(form.UniqueID, "routeChecklistColumnIndexes", routeChecklistColumnIndexes);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(defaultSpecificRC);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(defaultSpecificC);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rtCheckMtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkMtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }


        /// <summary>
        /// Returns a Cells element with one Cell per access-controlled column, carrying the
        /// column's matrix index as colNum and an editable flag.
        /// </summary>
        private static XElement GetChecklistPropertiesCells(Form form, CheckpointType checkpointType)
        {
            XElement cells = new XElement("Cells");
            dynamic columnIndexes = FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");



            // The index maps are built lazily, the first time a form needs them.
            if (columnIndexes == null)
            {
                SetMatrixColumnIndexes(form);
                columnIndexes = FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");
            }

            List<string> accessControledCells = Forms.Custom.PlantMaintenance.MaintenanceOrderTemplate.MaintenanceOrderTemplateForm.Controls.TasksChecklist.CurrentChecklist.Columns.AccessControledCells;
            // Any Done column is always read-only; the checkpoint type below adds more read-only
            // columns.
            List<string> coloumnsToSkip = new List<string> { "Done" };

            // For example, Observation makes Done, Aspect and PointType read-only while MeterType
            // and EntryType stay editable. None and unlisted types leave only Done read-only.
            switch (checkpointType)
            {
                case CheckpointType.RecurrentPoint:
                case CheckpointType.NonRecurrentPoint:
                case CheckpointType.ParameterMeasurementManual:
                case CheckpointType.ParameterMeasurementCounter:
                    coloumnsToSkip.AddRange(new List<string>() { "MeterType", "EntryType", "Aspect", "PointType" });
                    break;
                case CheckpointType.Observation:
                    coloumnsToSkip.AddRange(new List<string>() { "Aspect", "PointType" });
                    break;
                case CheckpointType.Characteristic:
                    coloumnsToSkip.AddRange(new List<string>() { "MeterType", "EntryType" });
                    break;
                case CheckpointType.None:
                default:
                    break;
            }


            foreach (string col in accessControledCells)
            {
                bool editable = !coloumnsToSkip.Contains(col);
                // colNum is taken from the cached map by column name, so each cell points at that
                // column's index as read from the matrix.
                cells.Add(new XElement("Cell", new object[] { new XAttribute("colNum", columnIndexes.Columns[col]), new XAttribute("editable", editable) }));
            }

            return cells;
        }
    }
}
