/*
 * Handles item events for the form type "DORBEFEN_InsPntType", whose rows are edited in the matrix
 * "DataMtx" backed by the form data table "Data". Pressing item "1" in update mode runs a save in
 * a fixed order: delete the rows recorded as removed, save the current rows, reload from the
 * database, then append an empty row. Any error string or exception stops that sequence and
 * cancels the press. Picking a class code through a choose-from-list writes it into the matching
 * data-table row and puts the form into update mode, which the save path requires. Pressing a
 * ClassCode link opens the "DORBEFEN_Class" form. The form, data-table and matrix COM objects each
 * handler obtains are released in nested finally blocks, innermost first.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.PointType
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent(@"DORBEFEN_InsPntType")]
    class PointTypeEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only item "1" pressed while the form is in update mode starts the save sequence. Any
        /// other item or mode falls through, and the event keeps bubbling.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == @"1")
                    {
                        if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        {
                            // Freezing suspends redraw across the reload and row append. The
                            // finally block unfreezes on success, on an early return and on an
                            // exception.
                            form.Freeze(true);
                            try
                            {
                                // Holds the error text returned by each manager call. An empty or
                                // null string means the step succeeded.
                                string errors = "";
                                // Process deleted rows
                                List<PointTypeEntry> deletedData = PointTypeManager.GetDeletedFormData(form);
                                // Deletions run before saves. If DeleteData reports an error, the
                                // method returns before GetFormData, so nothing is saved in that
                                // press.
                                if (deletedData.Count > 0)
                                {
                                    errors = PointTypeManager.DeleteData(deletedData);
                                    if (!string.IsNullOrEmpty(errors))
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(errors, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        // Marks the event as not bubbling, so the press is
                                        // cancelled and the user stays on the form with the error
                                        // shown.
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                    // Reached only after DeleteData returned an empty error
                                    // string, so the recorded deletions are cleared only when they
                                    // succeeded.
                                    PointTypeManager.ClearDeletedData(form);
                                }

                                // Process form data
                                List<PointTypeEntry> formData = PointTypeManager.GetFormData(form);
                                // With no rows from GetFormData there is no save and no reload,
                                // though the deletion pass above may already have run.
                                if (formData.Count > 0)
                                {
                                    // Database operations

                                    errors = PointTypeManager.SaveData(formData);
                                    if (!string.IsNullOrEmpty(errors))
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(errors, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                        return;
                                    }

                                    // UI operations
                                    var paramList = PointTypeManager.GetDatabaseData();
                                    PointTypeManager.LoadData(form, paramList);
                                    PointTypeManager.AddEmptyRow(form);
                                };

                            }

                            catch (Exception x)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(x.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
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
                    // Released whether or not item "1" was the pressed item.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Runs after a choose-from-list selection has been made. Only the class-code list is
        /// handled.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                try
                {
                    if (cfl_Event.ChooseFromListUID == @"CFL_ClassCodes")
                    {
                        DataTable dataTable = cfl_Event.SelectedObjects;
                        try
                        {
                            // A null SelectedObjects is skipped; the finally blocks still release
                            // the event and the form.
                            if (dataTable != null)
                            {
                                SAPbouiCOM.DataRows oRows = dataTable.Rows;
                                try
                                {
                                    if (oRows.Count > 0)
                                    {
                                        // Only the Code column of the first selected row (index 0)
                                        // is used, so any further selected rows are ignored.
                                        dynamic ClassCode = dataTable.GetValue(@"Code", 0).ToString();
                                        // An empty code returns early. The finally blocks for
                                        // oRows, dataTable, cfl_Event and form still run on the
                                        // way out.
                                        if (String.IsNullOrEmpty(Convert.ToString(ClassCode)))
                                            return;

                                        DataSource dataSource = form.DataSources;
                                        try
                                        {
                                            DataTables dataTables = dataSource.DataTables;
                                            try
                                            {
                                                DataTable dataBlock = dataTables.Item(@"Data");
                                                try
                                                {
                                                    Items items = form.Items;
                                                    try
                                                    {
                                                        SAPbouiCOM.Item item = items.Item(@"DataMtx");
                                                        try
                                                        {
                                                            Matrix matrix = item.Specific as Matrix;
                                                            try
                                                            {
                                                                // Flushing first copies every cell the user has
                                                                // typed into the data table. Without it,
                                                                // LoadFromDataSourceEx would redraw the matrix from
                                                                // stale table values and drop those unsaved edits.
                                                                matrix.FlushToDataSource();
                                                                // Matrix rows are 1-based and data-table rows are
                                                                // 0-based. A pick on matrix row 3 writes ClassCode
                                                                // into table row 2.
                                                                dataBlock.SetValue(@"ClassCode", itemEvent.Row - 1, ClassCode);
                                                                // Redraws the matrix from the data table so the new
                                                                // code becomes visible in the row.
                                                                matrix.LoadFromDataSourceEx(false);

                                                                // Set form to update mode if it's in OK mode
                                                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                                                {
                                                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                                                }
                                                            }
                                                            finally
                                                            {
                                                                Memory.ReleaseComObject(matrix);
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            Memory.ReleaseComObject(item);
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        Memory.ReleaseComObject(items);
                                                    }
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(dataBlock);
                                                }
                                            }
                                            finally
                                            {
                                                Memory.ReleaseComObject(dataTables);
                                            }
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(dataSource);
                                        }
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(oRows);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataTable);
                        }
                    }


                }
                finally
                {
                    // Released in the outer finally, so both are freed for every list, including
                    // ones this handler ignores.
                    Memory.ReleaseComObject(cfl_Event);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Runs before a link arrow in the matrix is followed. Only the ClassCode column of
        /// "DataMtx" is acted on.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == @"DataMtx")
                    {
                        // Handle link press for ClassCode column
                        if (itemEvent.ColUID == @"ClassCode")
                        {
                            DataSource dataSource = form.DataSources;
                            try
                            {
                                DataTables dataTables = dataSource.DataTables;
                                try
                                {
                                    DataTable dataBlock = dataTables.Item(@"Data");
                                    try
                                    {
                                        Items items = form.Items;
                                        try
                                        {
                                            SAPbouiCOM.Item item = items.Item(@"DataMtx");
                                            try
                                            {
                                                Matrix matrix = item.Specific as Matrix;
                                                try
                                                {
                                                    // Flushing makes the data table hold what the row
                                                    // currently shows, including a code typed but not
                                                    // yet saved.
                                                    matrix.FlushToDataSource();
                                                    // Converts the 1-based matrix row to a 0-based table
                                                    // row, as in OnChooseFromListAfter.
                                                    dynamic ClassCode = dataBlock.GetValue(@"ClassCode", itemEvent.Row - 1);

                                                    // Rows without a class code do nothing when their
                                                    // link is pressed.
                                                    if (!string.IsNullOrEmpty(ClassCode))
                                                    {
                                                        // The class form is loaded with a null argument. The
                                                        // code read above only decides whether the form
                                                        // opens and is not passed to it.
                                                        FormDispatcher.Dispatch(@"DORBEFEN_Class").LoadForm(null);
                                                    }
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(matrix);
                                                }
                                            }
                                            finally
                                            {
                                                Memory.ReleaseComObject(item);
                                            }
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(items);
                                        }
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(dataBlock);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(dataTables);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Filters incoming events. The result is true only when FormTypeEx matches exactly, case
        /// included.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == @"DORBEFEN_InsPntType";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
