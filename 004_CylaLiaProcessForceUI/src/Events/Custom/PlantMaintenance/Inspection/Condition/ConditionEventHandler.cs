/*
 * Handles item events for the inspection condition form. Pressing button "1" in update mode first
 * deletes the rows marked as removed, then saves the current rows, then reloads the matrix from
 * the database. A choose-from-list pick writes the chosen class code into the matrix row. A link
 * press on a filled ClassCode cell opens the class form. Every COM object taken from the event or
 * form is released in finally blocks, so the release happens even on early returns and exceptions.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Menus.Custom.PlantMaintenance.Inspection.Condition;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Application.Forms.Custom.PlantMaintenance.Inspection.Condition;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Class;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms.Helpers;

using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Condition
{
    [EnableEvent("DORBEFEN_InsCond")]
    class ConditionEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ConditionEventHandler()
        {

        }

        /// <summary>
        /// Work is done only when item "1" is pressed while the form is in update mode; in any
        /// other case the event passes through untouched. Each failure sets the bubble flag to
        /// false, so the button's default action does not run after a failed delete or save.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // The form is frozen while rows are deleted, saved and reloaded, and the
                    // finally block unfreezes it on every exit path, including the early returns.
                    form.Freeze(true);
                    try
                    {
                        string error = "";

                        // Deletion runs before saving. If deletion fails, no save is attempted.
                        // ClearDeletedData runs only after a successful delete, so the deleted
                        // list stays on the form and the next press tries again.
                        List<ConditionEntry> deleted = ConditionManager.GetDeletedFormData(form);
                        if (deleted.Count > 0)
                        {
                            error = ConditionManager.DeleteData(deleted);
                            if (!string.IsNullOrEmpty(error))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            else
                            {
                                ConditionManager.ClearDeletedData(form);
                            }
                        }
                        // When the form yields no entries, nothing is saved or reloaded, and the
                        // matrix is left as it is.
                        List<ConditionEntry> entries = ConditionManager.GetFormData(form);
                        if (entries.Count > 0)
                        {
                            error = ConditionManager.SaveData(entries);
                            if (!string.IsNullOrEmpty(error))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // After a successful save, the matrix is rebuilt from the database
                            // data, so it shows what was stored rather than what was typed.
                            List<ConditionEntry> dbData = ConditionManager.GetDatabaseData();
                            ConditionManager.LoadData(form, dbData);
                            // need to add empty row
                            ConditionManager.AddEmptyRow(form);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the manager calls is shown on the status bar and
                        // cancels the event instead of propagating to the caller.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The form is released on every path, including when the item or mode did not
                // match.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only CFL_ClassCodes is handled. Only the "Code" value of the first selected row (index
        /// 0) is used, even if more rows were selected.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent chooseedEvent = itemEvent.CFL_Event;
            try
            {
                if (chooseedEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    SAPbouiCOM.DataTable selectedObjects = chooseedEvent.SelectedObjects;
                    try
                    {
                        if (selectedObjects != null)
                        {
                            SAPbouiCOM.DataRows rows = selectedObjects.Rows;
                            try
                            {

                                // With no selected rows, or an empty code, the method returns and
                                // the finally blocks still release every object taken so far.
                                if (rows.Count == 0)
                                    return;
                                dynamic code = selectedObjects.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(code))
                                    return;
                                SAPbouiCOM.DataSource sources = form.DataSources;
                                SAPbouiCOM.DataTables tables = sources.DataTables;
                                SAPbouiCOM.DataTable data = tables.Item("Data");

                                SAPbouiCOM.Items items = form.Items;
                                SAPbouiCOM.Item item = items.Item("DataMtx");
                                SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
                                try
                                {
                                    // The flush copies pending matrix edits into the "Data" table
                                    // before SetValue, so reloading the matrix afterwards does not
                                    // discard them. itemEvent.Row is the matrix row, and one is
                                    // subtracted to get the table row: matrix row 3 writes table
                                    // row 2.
                                    mtx.FlushToDataSource();
                                    data.SetValue("ClassCode", itemEvent.Row - 1, code);
                                    mtx.LoadFromDataSourceEx(false);
                                    // Moving from OK mode to update mode means a later press of
                                    // "1" takes the save path in OnItemPressedBefore.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally
                                {
                                    // Objects are released in the reverse order from how they were
                                    // obtained from the form.
                                    Memory.ReleaseComObject(mtx);
                                    Memory.ReleaseComObject(item);
                                    Memory.ReleaseComObject(items);
                                    Memory.ReleaseComObject(data);
                                    Memory.ReleaseComObject(tables);
                                    Memory.ReleaseComObject(sources);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(rows);
                            }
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
                Memory.ReleaseComObject(chooseedEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Acts only on the ClassCode column of DataMtx. The class form opens only when that row
        /// holds a non-empty code.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    var datasources = form.DataSources;
                    var tables = datasources.DataTables;
                    var data = tables.Item("Data");
                    var items = form.Items;
                    var item = items.Item("DataMtx");
                    var mtx = item.Specific as Matrix;
                    try
                    {
                        // The flush makes a code typed into the cell but not yet committed
                        // readable from the "Data" table; the row index is again shifted down by
                        // one.
                        mtx.FlushToDataSource();
                        var code = data.GetValue("ClassCode", itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(mtx);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(data);
                        Memory.ReleaseComObject(tables);
                        Memory.ReleaseComObject(datasources);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_InsCond" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The form type is matched by exact, case-sensitive string equality against the same
            // value named in the EnableEvent attribute.
            return (itemEvent.FormTypeEx == "DORBEFEN_InsCond");
        }

    }
}
