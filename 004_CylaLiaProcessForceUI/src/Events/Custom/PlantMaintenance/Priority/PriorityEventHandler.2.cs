/*
 * Intercepts a press of button "1" on the DORBEFEN_Priority form while it is in update mode. The
 * handler first deletes the rows recorded as removed, then saves the matrix data through
 * PriorityManager, then reloads the matrix from the database. Any error message or exception is
 * shown in the status bar and cancels the default button action. The form stays frozen while this
 * work runs.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Enumerations;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    [EnableEvent("DORBEFEN_Priority")]
    class PriorityEventHandler : ApplicationItemEvent
    {

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Other items, and the same button in other modes, pass through unchanged.
                    // Apart from this path, the handler only releases the form.
                    if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        // Freezing lets the reload redraw only once. The inner finally always
                        // unfreezes the form, including after an early return or an error.
                        form.Freeze(true);
                        try
                        {
                            string message = "";
                            var deletedFormData = PriorityManager.GetDeletedFormData(form);
                            // Deletes run before saves. If DeleteData returns a message,
                            // SetBubbleEvent(false) stops the default action and the deletion
                            // record is left uncleared, so those rows are still pending on the
                            // next press.
                            if (deletedFormData.Count > 0)
                            {
                                message = PriorityManager.DeleteData(deletedFormData);
                                if (!string.IsNullOrEmpty(message))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    base.SetBubbleEvent(false);
                                    return;
                                }

                                // Cleared only after a successful delete, so the same rows are not
                                // sent for deletion again.
                                PriorityManager.ClearDeletedData(form);
                            }

                            var formData = PriorityManager.GetFormData(form);
                            if (formData.Count > 0)
                            {
                                // SaveData signals failure with a non-empty message. A null or
                                // empty string means the save succeeded.
                                message = PriorityManager.SaveData(formData);
                                if (!string.IsNullOrEmpty(message))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    base.SetBubbleEvent(false);
                                    return;
                                }

                                // The matrix is reloaded only when there was data to save. It is
                                // rebuilt from stored values and then a blank row is appended.
                                var databaseData = PriorityManager.GetDatabaseData();
                                PriorityManager.LoadData(form, databaseData);
                                PriorityManager.AddEmptyRow(form);
                            }
                        }
                        catch (Exception exc)
                        {
                            // An exception is treated like a returned error message: it is shown
                            // in the status bar and the default action is cancelled.
                            ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Restricts this handler to item events from forms whose FormTypeEx is DORBEFEN_Priority.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return (itemEvent.FormTypeEx == "DORBEFEN_Priority");
            }
            catch
            {
                throw;
            }
        }
    }
}
