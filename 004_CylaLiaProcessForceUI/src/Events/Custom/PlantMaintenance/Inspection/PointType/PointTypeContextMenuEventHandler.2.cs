/*
 * Removes a point type row from the "DataMtx" matrix after the "DeleteRow" context menu item is
 * clicked. It reads the row's index from the "DeletedRow" user data source, which
 * PointTypeContextMenuInitializer sets on right-click. It then moves the row's "OrgCode" into the
 * "Delete" data table, reloads the matrix and marks the form as changed so the later save can
 * process the deletion.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Class;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.PointType
{
    [EnableEvent("DORBEFEN_InsPntType")]
	class PointTypeContextMenuEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Other menu UIDs fall through with no effect.
            if (menuEvent.MenuUID == "DeleteRow")
            {
				var form = menuEvent.CurrentForm;
                var dataSource = form.DataSources;
                var dataTables = dataSource.DataTables;
                var dataTable = dataTables.Item("Data");
                var dataRows = dataTable.Rows;
                var deleteTable = dataTables.Item("Delete");
                var deleteRows = deleteTable.Rows;
                var userDataSources = dataSource.UserDataSources;
                var deletedRow = userDataSources.Item("DeletedRow");
                var items = form.Items;
                var dataMatrix = items.Item("DataMtx");
                var matrix = dataMatrix.Specific as Matrix;
                var commonSettings = matrix.CommonSetting;
                try
                {
                    form.Freeze(true);
                    // Copies pending cell edits into "Data" first, so the reload below does not
                    // discard edits in the remaining rows.
                    matrix.FlushToDataSource();
                    var triggerCodeString = deletedRow.ValueEx;
                    // The initializer stores -1 when the click was not on a deletable row, so
                    // nothing is removed in that case.
                    if (string.IsNullOrEmpty(triggerCodeString) || triggerCodeString == "-1")
						return;
                    // This is a zero-based data-table index: clicking matrix row 3 stores 2.
                    var currentRowNum = Convert.ToInt32(triggerCodeString);
                    // Read before Remove, because after removal this index points at the next row.
                    var orgCode = dataTable.GetValue("OrgCode", currentRowNum).ToString();
                    dataRows.Remove(currentRowNum);
                    deleteRows.Add();
                    // The row just added is the last one, at index Count - 1.
                    deleteTable.SetValue("Code", deleteRows.Count - 1, orgCode);
                    matrix.LoadFromDataSourceEx(false);
                    // Matrix rows are 1-based, so with 4 data rows left this makes column 1 of
                    // matrix row 4 (the last) editable.
                    commonSettings.SetCellEditable(dataRows.Count, 1, true);
                    // Update mode is what lets PointTypeEventHandler treat the next press of item
                    // "1" as a save.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
				finally
                {
                    // Runs on the early return too, so every COM wrapper obtained above is
                    // released.
                    form.Freeze(false);
					Memory.ReleaseComObject(commonSettings);
					Memory.ReleaseComObject(matrix);
					Memory.ReleaseComObject(dataMatrix);
					Memory.ReleaseComObject(items);
					Memory.ReleaseComObject(deletedRow);
					Memory.ReleaseComObject(userDataSources);
					Memory.ReleaseComObject(deleteRows);
					Memory.ReleaseComObject(deleteTable);
					Memory.ReleaseComObject(dataRows);
					Memory.ReleaseComObject(dataTable);
					Memory.ReleaseComObject(dataTables);
					Memory.ReleaseComObject(dataSource);
					Memory.ReleaseComObject(form);
				}
			}
		}
	}
}
