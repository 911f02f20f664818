/*
 * Handles item events on the inspection condition form. Pressing item "1" in Update mode first
 * deletes the recorded removed rows, then saves the matrix rows and reloads them from the
 * database, and it cancels the press on any error. Choosing from the CFL_ClassCodes list writes
 * the chosen code into the clicked matrix row, and pressing the link on the ClassCode column opens
 * the class form. Each handler flushes the matrix into the "Data" table before reading or writing
 * it and releases the COM objects it acquires in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Condition
{
    /// <summary>
    /// Bound to the DORBEFEN_InsCond form type both by the attribute and by HandleEvent.
    /// </summary>
    [EnableEvent(@"DORBEFEN_InsCond")]
    internal class ConditionEventHandler : ApplicationItemEvent
    {
        #region Constructor

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Runs before the default action of item "1"; SetBubbleEvent(false) stops that default
        /// action whenever a delete or save fails.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            try
            {

                // Only Update mode is handled, and in other modes the press proceeds unchanged.
                if (itemEvent.ItemUID == "1" && frm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    frm.Freeze(true);
                    try
                    {
                        var errorResult = "";
                        //DELETE
                        var entriesToDelete = ConditionManager.GetDeletedFormData(frm);
                        // Deletions run before saves, and the recorded deletions are cleared only
                        // after DeleteData returns no error, so they are kept after a failure.
                        if (entriesToDelete.Count > 0)
                        {
                            errorResult = ConditionManager.DeleteData(entriesToDelete);
                            // A non-empty string returned by the manager is treated as an error
                            // message.
                            if (!string.IsNullOrEmpty(errorResult))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorResult, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            ConditionManager.ClearDeletedData(frm);
                        }
                        //SAVE
                        var entriesToSave = ConditionManager.GetFormData(frm);
                        // When there is nothing to save, the matrix is not reloaded.
                        if (entriesToSave.Count > 0)
                        {
                            errorResult = ConditionManager.SaveData(entriesToSave);
                            if (!string.IsNullOrEmpty(errorResult))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorResult, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // After a successful save, the matrix is rebuilt from the database and
                            // gets a new empty row.
                            var newEntries = ConditionManager.GetDatabaseData();
                            ConditionManager.LoadData(frm, newEntries);
                            ConditionManager.AddEmptyRow(frm);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception is shown on the status bar and also cancels the press.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        // The freeze is lifted even when a return inside the try exits early.
                        frm.Freeze(false);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }

        /// <summary>
        /// Copies the code chosen in the CFL_ClassCodes list into the ClassCode cell of the row
        /// that the list was opened from.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            try
            {
                if (cfl.ChooseFromListUID == "CFL_ClassCodes")
                {
                    var selectedObjects = cfl.SelectedObjects;
                    try
                    {
                        // When there is no selection, nothing is written.
                        if (selectedObjects is null)
                        {
                            return;
                        }

                        var selectedObjectsRows = selectedObjects.Rows;
                        try
                        {
                            if (selectedObjectsRows.Count == 0)
                            {
                                return;
                            }

                            // Only the first selected row is used.
                            dynamic classCode = selectedObjects.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(classCode))
                            {
                                return;
                            }
                            var dataSources = frm.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("Data");
                            var items = frm.Items;
                            var item = items.Item("DataMtx");
                            var matrix = item.Specific as Matrix;
                            try
                            {
                                // Flushing before SetValue keeps other unsaved cell edits, which
                                // LoadFromDataSourceEx would otherwise overwrite with the table's
                                // older values.
                                matrix.FlushToDataSource();
                                // itemEvent.Row is the one-based matrix row, so matrix row 2 maps
                                // to table index 1.
                                dataTable.SetValue("ClassCode", itemEvent.Row - 1, classCode);
                                matrix.LoadFromDataSourceEx();

                                // Moving to Update mode lets the main button run the save in
                                // OnItemPressedBefore.
                                if (frm.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                                Core.DI.Tools.Memory.ReleaseComObject(item);
                                Core.DI.Tools.Memory.ReleaseComObject(items);
                                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            }
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(selectedObjectsRows);
                        }
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(selectedObjects);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(cfl);
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }

        /// <summary>
        /// Handles the link arrow on the ClassCode column: if the clicked row holds a class code,
        /// the DORBEFEN_Class form is opened through FormDispatcher.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    var dataSources = frm.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("Data");
                    var items = frm.Items;
                    var item = items.Item("DataMtx");
                    var matrix = item.Specific as Matrix;
                    try
                    {
                        // Flushing makes a code that was typed but not yet written to the table
                        // visible to GetValue.
                        matrix.FlushToDataSource();
                        dynamic classCode = dataTable.GetValue("ClassCode", itemEvent.Row - 1);
                        // An empty cell opens nothing.
                        if (!string.IsNullOrEmpty(classCode))
                        {
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(matrix);
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                        Core.DI.Tools.Memory.ReleaseComObject(items);
                        Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                        Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }

        /// <summary>
        /// Restricts this handler to forms of type "DORBEFEN_InsCond".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_InsCond";
        }

        #endregion Methods
    }
}
