/*
 * Handles item events for the "DORBEFEN_InsPntType" form. Pressing item "1" in update mode first
 * deletes the rows queued in the form, then saves the form rows through PointTypeManager, reloads
 * them from the database and appends an empty row. Any error is shown on the status bar and the
 * press is cancelled. Picking a class from "CFL_ClassCodes" writes its Code into the clicked row
 * and marks the form changed. Pressing the ClassCode link opens the "DORBEFEN_Class" form.
 * HandleEvent limits all of this to the one form type.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Class;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.PointType
{
    [EnableEvent("DORBEFEN_InsPntType")]
    class PointTypeEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // In any other mode, or for other items, the press goes on unchanged.
                if (itemEvent.ItemUID == "1" && form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
					form.Freeze(true);
					try
					{
						var errorText = string.Empty;
						// Deletions run before saves, so a failed delete stops the whole save and
						// nothing is written.
						var deleteDataList = PointTypeManager.GetDeletedFormData(form);
						if (deleteDataList.Count > 0)
						{
							errorText = PointTypeManager.DeleteData(deleteDataList);
							if (string.IsNullOrEmpty(errorText))
							{
								// The queue is cleared only after a successful delete, so failed
								// deletions stay queued for the next press.
								PointTypeManager.ClearDeletedData(form);
							}
							else
							{
								ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short,
									BoStatusBarMessageType.smt_Error);
								// Cancelling the press keeps the form in update mode with the
								// user's edits intact.
								SetBubbleEvent(false);
								return;
							}
						}

						// If there are deletions but no rows to save, no reload happens and the
						// matrix stays as the delete handler left it.
						var updateDataList = PointTypeManager.GetFormData(form);
						if (updateDataList.Count > 0)
						{
							errorText = PointTypeManager.SaveData(updateDataList);
							if (!string.IsNullOrEmpty(errorText))
							{
								ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short,
									BoStatusBarMessageType.smt_Error);
								SetBubbleEvent(false);
								return;
							}

							// Reloading after the save shows the stored state, and AddEmptyRow
							// restores a blank row for new entries.
							var data = PointTypeManager.GetDatabaseData();
							PointTypeManager.LoadData(form, data);
							PointTypeManager.AddEmptyRow(form);
						}
                    }
					catch (Exception e)
					{
						ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,
							BoStatusBarMessageType.smt_Error);
						SetBubbleEvent(false);
					}
					finally
					{
						// Unfreezes on every path, including the early returns above.
						form.Freeze(false);
					}

					return;
				}
			}
            finally
            {
				Memory.ReleaseComObject(form);
            }
		}

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            try
            {
                if (cflEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    var selectedObjects = cflEvent.SelectedObjects;
                    try
                    {
						// A null or empty selection, or an empty Code, leaves the row unchanged.
						if (selectedObjects == null)
							return;
                        var selectedRows = selectedObjects.Rows;
                        try
                        {
                            if (selectedRows.Count == 0)
                                return;
                            // Only the first selected object's Code is used, even if several are
                            // returned.
                            var newClassCode = selectedObjects.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(newClassCode))
                                return;
                            var dataSource = form.DataSources;
                            var dataTables = dataSource.DataTables;
                            var dataTable = dataTables.Item("Data");
                            var items = form.Items;
                            var dataMatrix = items.Item("DataMtx");
                            var matrix = dataMatrix.Specific as Matrix;
                            try
                            {
                                // Flushing first keeps other unsaved cell edits from being
                                // overwritten when the matrix is reloaded from "Data".
                                matrix.FlushToDataSource();
								// Matrix rows are 1-based: choosing for matrix row 2 writes data
								// row 1.
								dataTable.SetValue("ClassCode", itemEvent.Row - 1, newClassCode);
                                matrix.LoadFromDataSourceEx(false);
                                // Marking the form as changed makes the next press of item "1"
                                // save the new class code.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
								Memory.ReleaseComObject(matrix);
								Memory.ReleaseComObject(dataMatrix);
								Memory.ReleaseComObject(items);
								Memory.ReleaseComObject(dataTable);
								Memory.ReleaseComObject(dataTables);
								Memory.ReleaseComObject(dataSource);
							}
						}
						finally
						{
							Memory.ReleaseComObject(selectedRows);
						}
                    }
					finally
					{
						Memory.ReleaseComObject(selectedObjects);
					}
				}
			}
			finally
			{
				Memory.ReleaseComObject(cflEvent);
				Memory.ReleaseComObject(form);
			}
		}

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Only the ClassCode column's link button is handled.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    var dataSource = form.DataSources;
                    var dataTables = dataSource.DataTables;
                    var dataTable = dataTables.Item("Data");
                    var items = form.Items;
                    var dataMatrix = items.Item("DataMtx");
                    var matrix = dataMatrix.Specific as Matrix;
                    try
                    {
                        matrix.FlushToDataSource();
                        // Convert.ToString turns a null cell value into an empty string, so the
                        // check below covers both cases.
                        var classCode = Convert.ToString(dataTable.GetValue("ClassCode", itemEvent.Row - 1));
                        if (!string.IsNullOrEmpty(classCode))
                        {
                            // An empty cell opens nothing, and the class code itself is not passed
                            // to the opened form here.
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(dataMatrix);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
		/// <summary>
		/// Returns true only for the point type form, so the handlers above never run for other
		/// forms.
		/// </summary>
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_InsPntType";
		}
	}
}
