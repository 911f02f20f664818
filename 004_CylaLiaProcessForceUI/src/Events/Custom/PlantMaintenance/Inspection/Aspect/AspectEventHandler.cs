/*
 * Handles UI events for one form type, keeping a matrix of aspect rows bound to the DataTable
 * "Data" in step with the database and with the user's picks. An OK press in update mode sends
 * deleted rows to AspectManager first, then saves the remaining rows and reloads them from the
 * database. The other handlers each edit one matrix row. They flush the matrix into the DataTable
 * before reading or writing it, and reload the matrix after writing. The COM objects each handler
 * fetches are released in finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Aspect;
using System.Collections.Generic;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Aspect {

    /// <summary>
    /// Ties the handler to the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent(FormTypeEx)]
    internal class AspectEventHandler : ApplicationItemEvent {

        private const string FormTypeEx = "DORBEFEN_InsAspect";
        /// <summary>
        /// Item UID "1" is the standard OK/Update button of a Business One form.
        /// </summary>
        private const string ButtonOK = "1";
        /// <summary>
        /// These are the matrix item UID and the UID of the DataTable its rows are flushed to and
        /// loaded from; the handlers find a row in both from the same event row number.
        /// </summary>
        private const string MtxData = "DataMtx";
        private const string DsData = "Data";
        private const string CFL_ClassCodes = "CFL_ClassCodes";
        private const string ClassCode = "ClassCode";
        private const string MeterUnit = "MeterUnit";
        /// <summary>
        /// Form type opened when the link arrow in the class code column is pressed.
        /// </summary>
        private const string FormClasses = "DORBEFEN_Class";

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            SAPbouiCOM.Form form = null;
            string result;

            try {
                form = itemEvent.CurrentForm;

                // Only an OK press in update mode saves; in any other mode the press goes on
                // untouched. Deletions run first, so removed rows are gone before the remaining
                // rows are saved.
                if (itemEvent.ItemUID == ButtonOK && form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE) {
                    // Freezing keeps the matrix from redrawing during delete, save and reload; the
                    // finally below always unfreezes it, even on an early return.
                    form.Freeze(true);
                    try {
                        result = "";

                        // delete
                        List<AspectEntry> deletedRows = AspectManager.GetDeletedFormData(form);
                        if (deletedRows.Count > 0) {
                            // A non-empty result is an error text. The press is then cancelled and
                            // the deleted-row list is kept, so a later OK press tries the delete
                            // again.
                            result = AspectManager.DeleteData(deletedRows);
                            if (!string.IsNullOrEmpty(result)) {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(result, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // The list is cleared only after the delete succeeded. If the save
                            // below then fails, these rows stay deleted in the database.
                            AspectManager.ClearDeletedData(form);
                        }

                        // create, update
                        List<AspectEntry> formRows = AspectManager.GetFormData(form);
                        if (formRows.Count > 0) {
                            // Saving uses the same error convention as the delete: any returned
                            // text cancels the press and leaves the form as edited.
                            result = AspectManager.SaveData(formRows);
                            if (!string.IsNullOrEmpty(result)) {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(result, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }

                            // Reloading from the database replaces the edited rows with what was
                            // stored, and a blank row is appended for new input. With no rows on
                            // the form, this reload is skipped.
                            List<AspectEntry> dbRows = AspectManager.GetDatabaseData();
                            AspectManager.LoadData(form, dbRows);
                            AspectManager.AddEmptyRow(form);
                        }
                    }
                    catch (System.Exception exc) {
                        // Any exception from AspectManager is shown on the status bar and cancels
                        // the press, the same as a returned error.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally {
                        form.Freeze(false);
                    }
                }
            }
            finally {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            SAPbouiCOM.Form form = null;
            SAPbouiCOM.ChooseFromListEvent cfl = null;

            try {
                form = itemEvent.CurrentForm;
                cfl = itemEvent.CFL_Event;

                // Only the class-code list is handled. Only the first selected row's Code is used,
                // so a multi-select writes a single value.
                if (cfl.ChooseFromListUID == CFL_ClassCodes) {
                    SAPbouiCOM.DataTable selectedObjects = cfl.SelectedObjects;
                    try {
                        if (selectedObjects == null) {
                            return;
                        }
                        SAPbouiCOM.DataRows rows = selectedObjects.Rows;
                        try {
                            if (rows.Count == 0) {
                                return;
                            }
                            var classCode = selectedObjects.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(classCode)) {
                                return;
                            }
                            var ds = form.DataSources;
                            var dtsMain = ds.DataTables;
                            var dt = dtsMain.Item(DsData);
                            var items = form.Items;
                            var mItem = items.Item(MtxData);
                            var objMatrix = mItem.Specific as SAPbouiCOM.Matrix;
                            try {
                                // Flushing first copies unsaved cell edits into the DataTable;
                                // without it, LoadFromDataSourceEx would overwrite them with older
                                // values. Matrix rows are 1-based and DataTable rows 0-based, so
                                // matrix row 3 writes DataTable row 2.
                                objMatrix.FlushToDataSource();
                                dt.SetValue("ClassCode", itemEvent.Row - 1, classCode);
                                objMatrix.LoadFromDataSourceEx();
                                // Switching to update mode turns the OK button into a save, so
                                // OnItemPressedBefore stores the new code.
                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally {
                                // Objects are released in reverse order of acquisition, each child
                                // before the object it came from.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(objMatrix);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mItem);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dtsMain);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                            }
                        }
                        finally {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                        }
                    }
                    finally {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selectedObjects);
                    }
                }
            }
            finally {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            SAPbouiCOM.Form form = null;
            try {
                form = itemEvent.CurrentForm;
                // Handles the link arrow of the class code column. The stored code only decides
                // whether the classes form opens; it is not passed to that form here.
                if (itemEvent.ItemUID == MtxData && itemEvent.ColUID == ClassCode) {
                    var ds = form.DataSources;
                    var dtsMain = ds.DataTables;
                    var dt = dtsMain.Item(DsData);
                    var items = form.Items;
                    var mItem = items.Item(MtxData);
                    var objMatrix = mItem.Specific as SAPbouiCOM.Matrix;
                    try {
                        // The flush makes a code that was typed but not yet committed visible to
                        // GetValue; the row index is itemEvent.Row - 1, as in the other handlers.
                        objMatrix.FlushToDataSource();
                        var classCode = dt.GetValue("ClassCode", itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(classCode)) {
                            FormDispatcher.Dispatch(FormClasses).LoadForm();
                        }
                    }
                    finally {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(objMatrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mItem);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dtsMain);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
            }
            finally {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            SAPbouiCOM.Form form = null;
            try {
                form = itemEvent.CurrentForm;
                // ItemChanged filters out selections that keep the same value, so the unit lookup
                // runs only on a real change.
                if (itemEvent.ItemUID == MtxData && itemEvent.ItemChanged && itemEvent.ColUID == MeterUnit) {
                    var items = form.Items;
                    var item = items.Item(MtxData);
                    var objMatrix = item.Specific as SAPbouiCOM.Matrix;
                    var ds = form.DataSources;
                    var dtsMain = ds.DataTables;
                    var dt = dtsMain.Item(DsData);
                    try {
                        objMatrix.FlushToDataSource();
                        // Reads the selected unit's entry, looks up its name and writes it into
                        // MtUnitName of the same row; an entry with no match writes an empty name.
                        var meterUnit = dt.GetValue("MeterUnit", itemEvent.Row - 1).ToString();
                        var uomName = GetMeterUnitName(meterUnit);
                        dt.SetValue("MtUnitName", itemEvent.Row - 1, uomName);
                        objMatrix.LoadFromDataSourceEx();
                    }
                    finally {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dtsMain);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(objMatrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                }
            }
            catch (System.Exception exc) {
                // Errors are only shown here. Unlike the before-handlers, this one does not call
                // SetBubbleEvent.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // Accepts only events from forms whose type equals FormTypeEx; this handler ignores
            // all other forms.
            return itemEvent.FormTypeEx == FormTypeEx;
        }

        private string GetMeterUnitName(string meterUnit) {
            // Builds a single-table lookup on OUOM that returns UomName where UomEntry matches
            // meterUnit. It returns an empty string when no row matches, and the using block
            // disposes the recordset.
            var qManager = new QueryManager();
            qManager.SimpleTableName = "OUOM";
            qManager.SetSimpleResultFields("UomName");
            qManager.SetSimpleWhereFields("UomEntry");
            using (var recordset = qManager.ExecuteSimpleParameters("", meterUnit)) {
                if (recordset.RecordCount == 0) {
                    return "";
                }
                return recordset.Fields.Item("UomName").Value;
            }
        }

        public AspectEventHandler()
        {

        }
    }
}
