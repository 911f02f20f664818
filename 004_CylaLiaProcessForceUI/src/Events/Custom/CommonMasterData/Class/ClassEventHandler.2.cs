/*
 * Saves the DORBEFEN_Class form when item "1" is pressed in update mode. Rows gathered by
 * ClassManager as deleted are deleted first, and the form's deleted-row data is cleared only if
 * that step returns no message. The current form values are then saved, and the form is reloaded
 * from the database with an empty row appended. Any non-empty message or exception is shown on the
 * status bar and stops the press through SetBubbleEvent(false). HandleEvent limits the handler to
 * this form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.CustomObjects;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Class
{
    [EnableEvent("DORBEFEN_Class")]
    class ClassEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // save an data
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Freezing the form keeps it from redrawing during the delete, save and
                    // reload; the inner finally always unfreezes it.
                    form.Freeze(true);
                    try
                    {
                        string message = "";
                        // Deletions run before the save, so they are committed even if the later
                        // save reports an error.
                        List<ClassEntry> deletedValues = ClassManager.GetDeletedFormData(form);

                        // if any data deleted
                        if (deletedValues.Count > 0)
                        {
                            // An empty or null message means success; any other text is treated as
                            // an error.
                            message = ClassManager.DeleteData(deletedValues);
                            // and error occured
                            if (!string.IsNullOrEmpty(message))
                            {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                // Cancelling the bubble stops the standard update, and the
                                // deleted-row data is left in place so a retry sees the same rows.
                                SetBubbleEvent(false);
                                return;
                            }
                            // if everything went OK
                            ClassManager.ClearDeletedData(form);
                        }

                        // get list with form values
                        List<ClassEntry> values = ClassManager.GetFormData(form);
                        // update only if there are actually values
                        if (values.Count > 0)
                        {
                            // save data
                            message = ClassManager.SaveData(values);
                            // and error occured
                            if (!string.IsNullOrEmpty(message))
                            {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // if everything went OK
                            List<ClassEntry> data = ClassManager.GetDatabaseData();
                            // The grid is reloaded from the database rather than kept as typed, so
                            // it shows the saved state. The appended empty row then gives a blank
                            // line for new input.
                            ClassManager.LoadData(form, data);
                            ClassManager.AddEmptyRow(form);
                        }
                    }
                    catch(Exception e)
                    {
                        // The exception text goes to the status bar and the press is cancelled,
                        // the same as for a returned error message.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;
                    }
                    finally
                    {
                        // Runs on every path, including the early returns, so the form never stays
                        // frozen.
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The form COM object is released whether or not the save branch ran.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Accepts the event only for the DORBEFEN_Class form type and rejects all other forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // if user clicked on class form
            return itemEvent.FormTypeEx == "DORBEFEN_Class";
            
        }
    }
}
