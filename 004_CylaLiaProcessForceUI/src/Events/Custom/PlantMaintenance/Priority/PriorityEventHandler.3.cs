/*
 * Saves edits on the priority form when item "1" is pressed in Update mode, following the same
 * sequence as the closing-code handler but with PriorityManager. It deletes removed entries, saves
 * the form's rows, reloads from the database and appends an empty row. Update mode can be reached
 * through the "DeleteRow" menu handler, which switches the form out of OK mode. Error texts and
 * exceptions are shown on the status bar and cancel the press.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    /// <summary>
    /// Same save flow as the closing-code form, but for the "DORBEFEN_Priority" form type.
    /// </summary>
    [EnableEvent("DORBEFEN_Priority")]
    class PriorityEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                // Any other item or form mode skips straight to releasing the form.
                if (itemEvent.ItemUID == "1" && currentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Freeze stays in effect until the inner finally, which runs on every return
                    // below.
                    currentForm.Freeze(true);
                    try
                    {
                        String errorText = "";

                        // find deleted data from data table
                        List<PriorityEntry> deletedData = PriorityManager.GetDeletedFormData(currentForm);

                        // save deleted rows
                        if (deletedData.Count > 0)
                        {
                            errorText = PriorityManager.DeleteData(deletedData);
                            // A non-empty result means DeleteData failed, and the save step is
                            // then never reached.
                            if (!String.IsNullOrEmpty(errorText))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // if saved, clear the row indexes from the usersources
                            PriorityManager.ClearDeletedData(currentForm);

                        }

                        // If this list is empty, nothing is saved or reloaded and the press
                        // continues unchanged.
                        List<PriorityEntry> data = PriorityManager.GetFormData(currentForm);

                        if (data.Count > 0)
                        {
                            //Save the entered data
                            errorText = PriorityManager.SaveData(data);
                            if (!String.IsNullOrEmpty(errorText))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // Reload
                            List<PriorityEntry> dataTable = PriorityManager.GetDatabaseData();
                            // The reload replaces the matrix rows with database data, and
                            // AddEmptyRow then gives a blank line for new entries.
                            PriorityManager.LoadData(currentForm, dataTable);
                            PriorityManager.AddEmptyRow(currentForm);
                        }
                        // With the bubble flag untouched, standard Update processing continues
                        // after this.
                        return;
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Any exception from the manager calls cancels the press, matching the
                        // error-text paths above.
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
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the priority form type.
            return itemEvent.FormTypeEx == "DORBEFEN_Priority";
        }
    }

}
