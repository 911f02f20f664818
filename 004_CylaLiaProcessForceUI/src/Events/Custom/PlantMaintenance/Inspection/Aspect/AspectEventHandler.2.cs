/*
 * Handles item events on the inspection aspect form, whose grid "DataMtx" is bound to the form
 * data table "Data". Pressing button "1" in update mode first deletes the rows the form has marked
 * as removed and then saves its current rows, both through AspectManager. After a save, the grid
 * is reloaded from the database and an empty row is added. The choose-from-list, link and combo
 * handlers each flush the grid to "Data", read or write one cell of that row, and reload the grid
 * when they change it. Every COM object these handlers obtain is released in finally blocks.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Aspect;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events.Handlers;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Aspect
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InsAspect")]
    class AspectEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public AspectEventHandler()
        {

        }

        /// <summary>
        /// Looks up the UomName in OUOM whose UomEntry equals meterUnit and returns "" when no row
        /// matches. For example, a unit entry with no OUOM row leaves MtUnitName blank rather than
        /// raising an error.
        /// </summary>
        private string GetMeterUnitName(string meterUnit)
        {
            QueryManager m_QueryManager = new QueryManager();
            m_QueryManager.SimpleTableName = "OUOM";
            m_QueryManager.SetSimpleResultFields(new string[]
            {
                "UomName"
            });
            m_QueryManager.SetSimpleWhereFields(new string[]
            {
                "UomEntry"
            });
            // The using block disposes the recordset on both return paths.
            using (CTRecordset recordset = m_QueryManager.ExecuteSimpleParameters("", new object[]
            {
                meterUnit
            }))
            {
                return recordset.RecordCount == 0 ? "" : (string)recordset.Fields.Item("UomName").Value;
            }
        }
        /// <summary>
        /// Runs before button "1" is processed, and only in update mode, so saving happens here and
        /// not in OK or add mode.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sboForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1" && sboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Freezing stops the grid from redrawing while it is emptied and refilled; the
                    // inner finally always unfreezes it.
                    sboForm.Freeze(true);
                    try
                    {
                        string error = "";
                        // Deletions go first. The deleted-row list is cleared only after
                        // DeleteData reports no error, so a failed delete keeps the list for the
                        // next press.
                        var deletedData = AspectManager.GetDeletedFormData(sboForm);
                        if (deletedData.Count > 0)
                        {
                            error = AspectManager.DeleteData(deletedData);
                            if (!string.IsNullOrEmpty(error))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                // Stopping the event here leaves the form in update mode after an
                                // error, so the user can correct the data and press the button
                                // again.
                                SetBubbleEvent(false);
                                return;
                            }
                            AspectManager.ClearDeletedData(sboForm);
                        }

                        // This reads the form rows only after any deletions have succeeded. If
                        // DeleteData failed, the method has already returned and nothing is saved.
                        var data = AspectManager.GetFormData(sboForm);
                        if (data.Count > 0)
                        {
                            error = AspectManager.SaveData(data);
                            if (!string.IsNullOrEmpty(error))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // The grid is rebuilt from the database only when something was saved.
                            // When only deletions ran, the grid keeps its current rows.
                            List<AspectEntry> dbData = AspectManager.GetDatabaseData();
                            AspectManager.LoadData(sboForm, dbData);
                            AspectManager.AddEmptyRow(sboForm);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during delete or save is shown on the status bar and
                        // cancels the event the same way a returned error does. Exceptions outside
                        // this block are not caught.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;

                    }
                    finally
                    {
                        sboForm.Freeze(false);
                    }
                }
            }
            finally
            {
                // The form is released even when the button is not "1" or the form is not in
                // update mode.
                Memory.ReleaseComObject(sboForm);
            }
        }
        /// <summary>
        /// After a class is picked from "CFL_ClassCodes", writes the first selected Code into the
        /// ClassCode cell of the row the event came from.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form sboForm = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            try
            {
                if (cflEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    var data = cflEvent.SelectedObjects;
                    try
                    {
                        // An empty or missing selection leaves the row untouched. The finally
                        // blocks still release whatever has been obtained so far.
                        if (data == null)
                        {
                            return;
                        }
                        var dataRows = data.Rows;
                        try
                        {
                            if (dataRows.Count == 0)
                            {
                                return;
                            }
                            // Only row 0 of the selection is used, even if several objects were
                            // chosen.
                            string classCode = data.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(classCode))
                            {
                                return;
                            }
                            var dataSources = sboForm.DataSources;
                            var dataTables = dataSources.DataTables;
                            DataTable dtData = dataTables.Item("Data");
                            var items = sboForm.Items;
                            var item = items.Item("DataMtx");
                            Matrix mtxData = item.Specific as Matrix;
                            try
                            {
                                // Flushing first copies the user's unsaved edits in other cells
                                // into "Data". Without it, LoadFromDataSourceEx would overwrite
                                // them with the older table values.
                                mtxData.FlushToDataSource();
                                // Grid rows are 1-based and data table rows are 0-based. For
                                // example, grid row 3 is written to table row 2.
                                dtData.SetValue("ClassCode", itemEvent.Row - 1, classCode);
                                mtxData.LoadFromDataSourceEx(false);
                                // Switching from OK to update mode makes the save path in
                                // OnItemPressedBefore run when button "1" is pressed next.
                                if (sboForm.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    sboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                return;
                            }
                            finally
                            {
                                // The objects are released in reverse order of how they were
                                // obtained. Each nested finally releases only what was acquired
                                // before it.
                                Memory.ReleaseComObject(mtxData);
                                Memory.ReleaseComObject(item);
                                Memory.ReleaseComObject(items);
                                Memory.ReleaseComObject(dtData);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataRows);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(data);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(sboForm);
            }

        }
        /// <summary>
        /// Handles the link arrow in the ClassCode column of "DataMtx".
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sboForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    var dataSources = sboForm.DataSources;
                    var dataTables = dataSources.DataTables;
                    DataTable dtData = dataTables.Item("Data");
                    var items = sboForm.Items;
                    var item = items.Item("DataMtx");
                    Matrix mtxData = item.Specific as Matrix;
                    try
                    {
                        // The grid is flushed so the value read below includes a code the user has
                        // typed but not yet committed.
                        mtxData.FlushToDataSource();
                        // The same 1-based to 0-based shift applies: grid row 1 reads table row 0.
                        string classCode = dtData.GetValue("ClassCode", itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(classCode))
                        {
                            // The "DORBEFEN_Class" form is opened only when the cell holds a code.
                            // An empty cell opens nothing.
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(mtxData);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(dtData);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(sboForm);
            }
        }
        /// <summary>
        /// After a unit is chosen in the MeterUnit column, fills MtUnitName on the same row with
        /// that unit's name. Any exception here is reported on the status bar, so a failed lookup
        /// does not go unnoticed.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form sboForm = itemEvent.CurrentForm;
            try
            {
                // ItemChanged limits the lookup to a real change of selection, so reselecting the
                // same unit does not trigger a query.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ItemChanged)
                {
                    string colUid = itemEvent.ColUID;
                    if (colUid == "MeterUnit")
                    {
                        var items = sboForm.Items;
                        var item = items.Item("DataMtx");
                        Matrix mtxData = item.Specific as Matrix;
                        var dataSources = sboForm.DataSources;
                        var dataTables = dataSources.DataTables;
                        DataTable dtData = dataTables.Item("Data");
                        try
                        {
                            mtxData.FlushToDataSource();
                            // The selected value is read from the flushed data table rather than
                            // from the combo. The 1-based grid row is shifted to a 0-based table
                            // row.
                            string meterUnit = dtData.GetValue("MeterUnit", itemEvent.Row - 1).ToString();
                            string unitName = GetMeterUnitName(meterUnit);
                            dtData.SetValue("MtUnitName", itemEvent.Row - 1, unitName);
                            // Reloading the grid shows the new MtUnitName. The earlier flush keeps
                            // the row's other edits from being lost in this reload.
                            mtxData.LoadFromDataSourceEx(false);
                            return;
                        }
                        finally
                        {
                            // Release order here differs from the other handlers, but each object
                            // obtained is still released once.
                            Memory.ReleaseComObject(dtData);
                            Memory.ReleaseComObject(dataTables);
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(mtxData);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // The form is released after the catch has reported any error.
                Memory.ReleaseComObject(sboForm);
            }
        }
        /// <summary>
        /// Limits this handler to forms of type "DORBEFEN_InsAspect".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_InsAspect");
        }
    }
}
