/*
 * Saves edits on the closing-code form when its item "1" is pressed in Update mode, before the
 * standard processing runs. The press handler first asks ClosingCodeManager for removed entries
 * and deletes them. It then collects the form's rows and saves them, and finally reloads the form
 * from the database with a trailing empty row. Any error text or exception is shown on the status
 * bar and cancels the press.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ClosingCode;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ClosingCode
{
    /// <summary>
    /// Item events for the closing-code form; HandleEvent limits them to the "DORBEFEN_CloseCode" form
    /// type.
    /// </summary>
    [EnableEvent("DORBEFEN_CloseCode")]
    class ClosingCodeEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the press is processed, so cancelling here stops the form's own update from
        /// going ahead.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                // Item "1" is the standard OK/Update button in SAP Business One; other items and
                // modes only reach the outer finally.
                if (itemEvent.ItemUID == "1" && currentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Freezing hides the intermediate redraws while rows are deleted, saved and
                    // reloaded; the inner finally undoes it on every return.
                    currentForm.Freeze(true);
                    try
                    {
                        String errorText = "";

                        // find deleted data from data table
                        List<ClosingCodeEntry> deletedData = ClosingCodeManager.GetDeletedFormData(currentForm);

                        // save deleted rows
                        if (deletedData.Count > 0)
                        {
                            // A non-empty string from DeleteData means failure; an empty one means
                            // success.
                            errorText = ClosingCodeManager.DeleteData(deletedData);
                            if (!String.IsNullOrEmpty(errorText))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // if saved, clear the row indexes from the usersources
                            ClosingCodeManager.ClearDeletedData(currentForm);

                        }

                        // Deletions run first and are already committed when these rows are
                        // collected and saved, so a failing SaveData below does not reverse them.
                        List<ClosingCodeEntry> data = ClosingCodeManager.GetFormData(currentForm);

                        if (data.Count > 0)
                        {
                            //Save the entered data
                            errorText = ClosingCodeManager.SaveData(data);
                            if (!String.IsNullOrEmpty(errorText))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // Reload
                            List<ClosingCodeEntry> dataTable = ClosingCodeManager.GetDatabaseData();
                            // The form contents are replaced with database data, and an empty row
                            // is then appended as a fresh line for the next entry; when data is
                            // empty, no reload happens.
                            ClosingCodeManager.LoadData(currentForm, dataTable);
                            ClosingCodeManager.AddEmptyRow(currentForm);
                        }
                        // Returning without clearing the bubble flag lets the standard Update
                        // processing continue.
                        return;
                    }
                    catch (Exception e)
                    {
                        // Exceptions from any manager call end up here and cancel the press the
                        // same way an error text does.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
            }
            finally
            {
                // Released on every path, including presses that are not item "1" or that happen
                // outside Update mode.
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts the handler to the closing-code form type; item events from other forms
            // are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_CloseCode";
        }
    }

}
