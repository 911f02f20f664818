/*
 * Handles item events for an inspection method form that edits rows in a matrix called DataMtx,
 * which is backed by the form's "Data" data table. Before item "1" is processed in update mode, it
 * deletes removed rows and then saves the remaining rows through MethodManager. After a save it
 * reloads the matrix from the database. It also writes a class code picked from a choose-from-list
 * into the matrix and opens the DORBEFEN_Class form from a class code link. Each of the three
 * event handlers releases the COM objects it obtained in finally blocks, so they are freed even
 * when a step throws.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Method
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_InsMethod; HandleEvent repeats the same check on
    /// FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_InsMethod")]
    class MethodEventHandler : ApplicationItemEvent
    {
        public MethodEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before the press is processed, so calling SetBubbleEvent(false) cancels the
        /// standard handling of item "1" whenever deleting or saving fails. Presses on any other
        /// item, or in any mode other than update, do nothing here beyond releasing the form.
        /// </summary>
        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;

                if ((itemEvent.ItemUID == "1") && (form.Mode == BoFormMode.fm_UPDATE_MODE))
                {
                    // The form stays frozen while the matrix may be reloaded several times. The
                    // inner finally unfreezes it on every exit, including the early returns after
                    // an error.
                    form.Freeze(true);
                    {
                        try
                        {
                            string result = "";
                            // Deletions are applied before saves. A non-empty string returned by
                            // DeleteData or SaveData is treated as an error message and is shown
                            // in the status bar.
                            var deletedRows = MethodManager.GetDeletedFormData(form);
                            if (deletedRows.Count > 0)
                            {
                                result = MethodManager.DeleteData(deletedRows);
                                if (!string.IsNullOrEmpty(result))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(result, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    base.SetBubbleEvent(false);
                                    return;
                                }

                                // The list of deleted rows is cleared only after DeleteData
                                // succeeds. If deletion fails, those rows stay recorded and are
                                // tried again on the next press.
                                MethodManager.ClearDeletedData(form);
                            }
                            // Only a successful save with at least one row reloads the matrix. If
                            // there are deletions but no rows to save, the matrix is left as it
                            // is.
                            var rows = MethodManager.GetFormData(form);
                            if (rows.Count > 0)
                            {
                                result = MethodManager.SaveData(rows);
                                if (!string.IsNullOrEmpty(result))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(result, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    base.SetBubbleEvent(false);
                                    return;
                                }

                                var data = MethodManager.GetDatabaseData();
                                MethodManager.LoadData(form, data);
                                // After reloading saved data, a blank row is appended to the
                                // matrix.
                                MethodManager.AddEmptyRow(form);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from any MethodManager call are reported in the status
                            // bar and also cancel the standard handling.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reacts only to the CFL_ClassCodes list. It takes the "Code" column of the first selected
        /// object, and an empty or missing selection changes nothing.
        /// </summary>
        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            ChooseFromListEvent cflEvent = null;
            try
            {
                form = itemEvent.CurrentForm;
                cflEvent = itemEvent.CFL_Event;
                if (cflEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    var dataTable = cflEvent.SelectedObjects;
                    try
                    {
                        if (dataTable != null)
                        {
                            var dataRows = dataTable.Rows;
                            try
                            {
                                if (dataRows.Count > 0)
                                {
                                    var value = dataTable.GetValue("Code", 0).ToString();
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        var ds = form.DataSources;
                                        var dt = ds.DataTables;
                                        var data = dt.Item("Data");
                                        SAPbouiCOM.Items items = form.Items;
                                        SAPbouiCOM.Item item = items.Item("DataMtx");
                                        var mtx = item.Specific as Matrix;
                                        try
                                        {
                                            // Flushing first copies the user's unsaved matrix
                                            // edits into the data table. Without it,
                                            // LoadFromDataSourceEx would overwrite those edits
                                            // with stale table values.
                                            mtx.FlushToDataSource();
                                            // Matrix rows are 1-based and data table rows are
                                            // 0-based. For example, a choice made on matrix row 3
                                            // writes to table row 2.
                                            data.SetValue("ClassCode", itemEvent.Row - 1, value);
                                            mtx.LoadFromDataSourceEx();
                                            // Changing the value through the data table does not
                                            // change the form mode by itself. Switching OK mode to
                                            // update mode lets the later press of item "1" run the
                                            // save path.
                                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        finally
                                        {
                                            // The COM objects are released in the reverse order of
                                            // acquisition, from the matrix back to the data
                                            // sources.
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                            }
                        }
                    }
                    finally
                    {
                        // The selected-objects table is released even when it has no rows, which
                        // is why this release sits outside the row checks.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs before the link action of the ClassCode column in DataMtx. It opens the
        /// DORBEFEN_Class form only when the clicked row holds a non-empty class code.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    var ds = form.DataSources;
                    var dt = ds.DataTables;
                    var data = dt.Item("Data");
                    SAPbouiCOM.Items items = form.Items;
                    SAPbouiCOM.Item item = items.Item("DataMtx");
                    var mtx = item.Specific as Matrix;
                    try
                    {
                        // The matrix is flushed so that a class code the user has typed but not
                        // yet saved is seen by the check below. The row index is converted from
                        // 1-based to 0-based, as in OnChooseFromListAfter.
                        mtx.FlushToDataSource();
                        var value = data.GetValue("ClassCode", itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(value))
                        {
                            // FormDispatcher returns a form object for the DORBEFEN_Class type,
                            // and LoadForm is called on it to open it.
                            var frm = FormDispatcher.Dispatch("DORBEFEN_Class");
                            frm.LoadForm();
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Accepts events only from forms of type DORBEFEN_InsMethod.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_InsMethod");
        }
    }
}
