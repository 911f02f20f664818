/*
 * Handles item events of the inspection method form: saving on item 1, filling a class code from a
 * choose-from-list, and opening the class form from the matrix link. When item 1 is pressed in
 * update mode, deletions gathered from the form are sent first and the form rows are saved next.
 * After a save, the matrix is reloaded from the database with an empty row appended. Any failure
 * is shown on the status bar and the press is cancelled through SetBubbleEvent(false). The
 * choose-from-list and link handlers flush the matrix into the Data table and work on that table,
 * turning the 1-based event row into a 0-based index.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Method
{
    [EnableEvent("DORBEFEN_InsMethod")]
    class MethodEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Only update mode leads to saving. The delete handler and the choose-from-list
                // handler both switch the form from OK to update mode after an edit.
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // The freeze holds redraw while the matrix may be rebuilt; the inner finally
                    // unfreezes it on every exit, including errors.
                    form.Freeze(true);
                    try
                    {
                        var returnValue = "";
                        var deleteEntries = MethodManager.GetDeletedFormData(form);
                        // Deletes run before saves, and a non-empty string from DeleteData is an
                        // error message. On that error the method returns before ClearDeletedData
                        // and before any save is attempted.
                        if (deleteEntries.Count > 0)
                        {
                            returnValue = MethodManager.DeleteData(deleteEntries);
                            if (!string.IsNullOrEmpty(returnValue))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(returnValue, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // This is reached only when DeleteData returned no message.
                            MethodManager.ClearDeletedData(form);
                        }



                        var methodEntries = MethodManager.GetFormData(form);
                        // With no entries, nothing is saved, the matrix is not reloaded, and the
                        // press is not cancelled.
                        if (methodEntries.Count > 0)
                        {
                            returnValue = MethodManager.SaveData(methodEntries);
                            if (!string.IsNullOrEmpty(returnValue))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(returnValue, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }

                            // After a successful save the matrix is refilled from the database,
                            // and an empty row is added as the last row, which the context-menu
                            // initializer never enables for deletion.
                            var databaseEntries = MethodManager.GetDatabaseData();
                            MethodManager.LoadData(form, databaseEntries);
                            MethodManager.AddEmptyRow(form);
                        }
                        // On the success path SetBubbleEvent is not called, so the press is not
                        // cancelled here.
                        return;
                    }
                    catch (Exception e)
                    {
                        // Any exception, whether from the manager calls or the COM objects, is
                        // shown as a message and cancels the press, the same as a returned error
                        // text.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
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
                // Only the CFL_ClassCodes list is handled; any other list falls straight through
                // to the release of cflEvent and form.
                if (cflEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    var result = cflEvent.SelectedObjects;
                    try
                    {
                        // A null selection or a selection with no rows leaves the matrix
                        // untouched, and the finally blocks still release what was obtained.
                        if (result == null)
                        {
                            return;
                        }

                        var resultRows = result.Rows;
                        try
                        {
                            if (resultRows.Count == 0)
                            {
                                return;
                            }
                            // Only the Code of the first selected row is used, and an empty code
                            // changes nothing.
                            string classCode = result.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(classCode))
                                return;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("Data");
                            var items = form.Items;
                            var item = items.Item("DataMtx");
                            var matrix = item.Specific as Matrix;

                            try
                            {
                                // The flush comes before the write, so other pending cell edits
                                // survive the reload that rebuilds the matrix from the Data table.
                                matrix.FlushToDataSource();
                                // Example: a selection made on matrix row 2 writes ClassCode into
                                // Data row 1.
                                dataTable.SetValue("ClassCode", itemEvent.Row - 1, classCode);
                                matrix.LoadFromDataSourceEx();
                                // Moving to update mode is what makes a later press of item 1 run
                                // the save path.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                return;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                                Memory.ReleaseComObject(items);
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(resultRows);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(result);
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
                // Only the link in the ClassCode column of DataMtx is handled; the variable
                // methodCode holds that column's value.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    var dataSources = form.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("Data");

                    var items = form.Items;
                    var item = items.Item("DataMtx");
                    var matrix = item.Specific as Matrix;

                    try
                    {
                        matrix.FlushToDataSource();
                        var methodCode = dataTable.GetValue("ClassCode", itemEvent.Row - 1);
                        // A cell with no value, such as one in the trailing empty row, opens
                        // nothing.
                        if (!string.IsNullOrEmpty(methodCode))
                        {
                            // The class form is obtained through FormDispatcher under the type
                            // DORBEFEN_Class and then loaded.
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                        return;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            finally
            {

                Memory.ReleaseComObject(form);

            }
        }

        /// <summary>
        /// Accepts only events from forms of type DORBEFEN_InsMethod, the same type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_InsMethod";
        }


    }
}
