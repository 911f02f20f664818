/*
 * Handles UI events for forms of type "DORBEFEN_Qualifctn". Pressing item "1" in update mode saves
 * the form's edits through QualificationManager: it deletes removed rows first, then saves the
 * current rows, then reloads the rows from the database and appends an empty row. Picking from the
 * "CFL_QFClass" choose-from-list writes the chosen code into the "Class" cell of the "DataMtx"
 * matrix. Pressing a link in that column opens the "DORBEFEN_Class" form. The item handlers
 * release the COM objects they take from the event in finally blocks.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Controllers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Qualification;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification
{
    [EnableEvent("DORBEFEN_Qualifctn")]
    class QualificationEventHandler : ApplicationItemEvent
    {
        public QualificationEventHandler()
        {
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            try
            {
                // Only item "1" in update mode does any work. Other items or modes fall through,
                // and only the outer finally runs.
                if (itemEvent.ItemUID == "1" && oForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    // Freezing stops the form from redrawing during the multi-step update. The
                    // inner finally unfreezes it even after an early return or an exception.
                    oForm.Freeze(true);
                    try
                    {
                        string message = "";
                        // Deletions run before saves. ClearDeletedData runs only when DeleteData
                        // returns an empty message, so a failed delete keeps its pending rows for
                        // the next attempt.
                        List<QualificationEntry> dataToSave = QualificationManager.GetDeletedFormData(oForm);
                        if (dataToSave.Count > 0)
                        {
                            message = QualificationManager.DeleteData(dataToSave);

                            if (!string.IsNullOrEmpty(message))
                            {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                // Any non-empty message counts as failure. Cancelling the bubble
                                // stops the platform from carrying on with the press.
                                SetBubbleEvent(false);
                                return;
                            }
                            else
                                QualificationManager.ClearDeletedData(oForm);
                        }
                        // The list is refilled from the form. An empty list skips both the save
                        // and the reload.
                        dataToSave = QualificationManager.GetFormData(oForm);
                        if (dataToSave.Count > 0)
                        {
                            message = QualificationManager.SaveData(dataToSave);

                            if (!string.IsNullOrEmpty(message))
                            {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            else
                            {
                                // The reload and the appended blank row happen only after a
                                // successful save. The matrix then shows the database state plus a
                                // fresh row for entry.
                                List<QualificationEntry> dataToLoad = QualificationManager.GetDatabaseData();

                                QualificationManager.LoadData(oForm, dataToLoad);
                                QualificationManager.AddEmptyRow(oForm);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception from any manager call is shown on the status bar and
                        // cancels the press, the same way an error message does.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            finally
            {
                // This finally runs for every item press, including those skipped by the condition
                // above.
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable oDataTable = oCFLEvento.SelectedObjects;
            try
            {
                // A choose-from-list in find mode, or one with no selection table or no rows,
                // changes nothing. The nested finallys still release every object acquired so far.
                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE) return;
                if (oDataTable == null) return;
                SAPbouiCOM.DataRows oDataRows = oDataTable.Rows;
                try
                {
                    if (oDataRows.Count == 0) return;
                    try
                    {

                        oForm.Freeze(true);
                        string sCFL_ID = oCFLEvento.ChooseFromListUID;
                        if (sCFL_ID == "CFL_QFClass")
                        {

                            // Only the "Code" value of the first selected row is used; any other
                            // selected rows are ignored.
                            string value = oDataTable.GetValue("Code", 0).ToString();
                            if (!string.IsNullOrEmpty(value))
                            {
                                SAPbouiCOM.Item oItem = oForm.Items.Item("DataMtx");
                                SAPbouiCOM.Matrix oMatrix = oItem.Specific as SAPbouiCOM.Matrix;
                                SAPbouiCOM.Columns oColumns = oMatrix.Columns;
                                SAPbouiCOM.Column oColumn = oColumns.Item("Class");
                                SAPbouiCOM.Cells oCells = oColumn.Cells;
                                // itemEvent.Row picks the matrix row where the choose-from-list
                                // was opened.
                                SAPbouiCOM.Cell oCell = oCells.Item(itemEvent.Row);
                                SAPbouiCOM.EditText oEditText = oCell.Specific as SAPbouiCOM.EditText;
                                try
                                {
                                    // A failure to set the value is swallowed. The mode switch
                                    // below still runs whenever the code was non-empty.
                                    oEditText.Value = value;
                                }
                                catch
                                {

                                }
                                finally
                                {
                                    // Each intermediate COM object from the item-to-cell chain is
                                    // released, in reverse order of acquisition.
                                    Core.DI.Tools.Memory.ReleaseComObject(oEditText);
                                    Core.DI.Tools.Memory.ReleaseComObject(oCell);
                                    Core.DI.Tools.Memory.ReleaseComObject(oCells);
                                    Core.DI.Tools.Memory.ReleaseComObject(oColumn);
                                    Core.DI.Tools.Memory.ReleaseComObject(oColumns);
                                    Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                                    Core.DI.Tools.Memory.ReleaseComObject(oItem);
                                }

                                // Moving the form from OK to update mode makes the next press of
                                // item "1" go through the save path in OnItemPressedBefore.
                                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(oDataRows);
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(oDataTable);
                Core.DI.Tools.Memory.ReleaseComObject(oCFLEvento);
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            try
            {
                // Only links in the matrix's "Class" column are handled. The class form is loaded
                // with a null argument, so no particular class is passed to it.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "Class")
                {
                    try
                    {
                        CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                        return;
                    }
                    finally
                    {
                        // Because this sits in a finally block, the default link action is
                        // cancelled even if dispatching the form throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Restricts this handler to events from forms of type "DORBEFEN_Qualifctn"; events from
        /// any other form type return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Qualifctn";
        }
    }
}
