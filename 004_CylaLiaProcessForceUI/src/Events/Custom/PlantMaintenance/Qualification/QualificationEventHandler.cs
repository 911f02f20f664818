/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_Qualifctn". When button "1" is
 * pressed in update mode, it deletes removed rows, then saves new or changed rows through
 * QualificationManager, then reloads the matrix. Any error shows a status-bar message and cancels
 * the press. Picking from the "CFL_QFClass" list writes the chosen code into the Class cell of the
 * matrix. Pressing that column's link opens the "DORBEFEN_Class" form. Handlers release the COM
 * objects they obtain in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Qualification;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification
{
    [EnableEvent("DORBEFEN_Qualifctn")]
    internal class QualificationEventHandler :  ApplicationItemEvent
    {
        public QualificationEventHandler()
        {
        }

        /// <summary>
        /// Runs before the platform processes the press, so SetBubbleEvent(false) stops the press
        /// from going ahead whenever deleting or saving fails.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Nothing is saved here in add, find or OK mode. Only a press of item "1" while
                // the form shows unsaved edits takes this path.
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Redraw stays frozen while rows are deleted and reloaded. The inner finally
                    // unfreezes the form even when an early return exits.
                    form.Freeze(true);
                    try
                    {
                        string errorMessage = "";

                        // Load deleted lines, save deleted rows
                        var deletedData = QualificationManager.GetDeletedFormData(form);
                        // Deletions run before saves. If a deletion fails, no save is attempted,
                        // and the deleted rows are cleared only after DeleteData returns no
                        // message.
                        if (deletedData.Count > 0)
                        {
                            errorMessage = QualificationManager.DeleteData(deletedData);
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            else
                                QualificationManager.ClearDeletedData(form);
                        }

                        // Load form data, save new and updated data
                        var formData = QualificationManager.GetFormData(form);
                        // With no rows on the form, the reload and the extra empty row are
                        // skipped.
                        if (formData.Count > 0)
                        {
                            errorMessage = QualificationManager.SaveData(formData);
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // Reloading from the database after saving replaces the form's line
                            // ids with the stored ones. AddEmptyRow then leaves a blank line for
                            // the next entry.
                            var databaseData = QualificationManager.GetDatabaseData();

                            // Reload form data, with proper lines ids
                            QualificationManager.LoadData(form, databaseData);
                            QualificationManager.AddEmptyRow(form);
                        }

                    }
                    catch (System.Exception E)
                    {
                        // Any exception from the manager calls is shown as a status-bar message
                        // and cancels the press, like a returned error message does.
                        ConnectionHolder.Application.StatusBar.SetText(E.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // Runs for every press of any item, so the form reference is released even when
                // the press is not a save.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            var form = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            var oSelectedObjects = cfl.SelectedObjects;
            try
            {
                // Selections are ignored in find mode or when the list returned no data table.
                if (form.Mode == BoFormMode.fm_FIND_MODE
                    || oSelectedObjects == null)
                    return;
                var rows = oSelectedObjects.Rows;
                try
                {
                    if (rows.Count == 0)
                        return;
                    try
                    {
                        form.Freeze(true);
                        if (cfl.ChooseFromListUID == "CFL_QFClass")
                        {
                            // Only the first selected row's Code is used. Additional selected rows
                            // are ignored.
                            var classIdToLink = oSelectedObjects.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(classIdToLink)) 
                                return;
                            var matrixItem = form.Items.Item("DataMtx");
                            var linkButton = matrixItem.Specific as Matrix;
                            var cols = linkButton.Columns;
                            var colClass = cols.Item("Class");
                            var cells = colClass.Cells;
                            // itemEvent.Row is the matrix row whose Class cell opened the list.
                            var cell = cells.Item(itemEvent.Row);
                            var className = cell.Specific as EditText;
                            try
                            {
                                // A failure to set the value is swallowed. The mode switch below
                                // still runs afterwards.
                                className.Value = classIdToLink;
                            }
                            catch { }
                            finally
                            {
                                // The cell, its column chain, the matrix and its item are released
                                // in reverse order of acquisition.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(className);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(colClass);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cols);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(linkButton);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
                            }

                            // Marking an OK-mode form as updated makes the next press of "1" take
                            // the save path in OnItemPressedBefore.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                }

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oSelectedObjects);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cfl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Only the link arrow in the Class column of DataMtx is handled. Other links keep
                // their default behaviour.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "Class")
                {
                    try
                    {
                        var formClass = FormDispatcher.Dispatch("DORBEFEN_Class");
                        formClass.LoadForm();
                    }
                    finally
                    {
                        // Cancels the default link action even when dispatching or loading the
                        // Class form throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_Qualifctn" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Qualifctn";
        }

    }
}
