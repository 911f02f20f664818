/*
 * Saves the priority form when its OK button (item "1") is pressed in update mode. Rows marked as
 * deleted are removed first through PriorityManager, and the deletion list is cleared. The
 * remaining form rows are then saved. After a successful save, the form is reloaded from the
 * database and an empty row is appended. A non-empty status string or an exception shows an error
 * in the status bar and cancels the press.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    using SAPbouiCOM;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Priority")]
    internal class PriorityEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;
                try
                {
                    // Handles only the OK button, and only in update mode. In other modes the
                    // press passes through untouched.
                    if (itemEvent.ItemUID == "1" && Form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        // Freezing stops the form from redrawing during the delete, save and
                        // reload steps; the inner finally always unfreezes it.
                        Form.Freeze(true);

                        try
                        {
                            string status = "";

                            List<PriorityEntry> deletedFormDataRows = PriorityManager.GetDeletedFormData(Form);
                            if (deletedFormDataRows.Count > 0)
                            {
                                // An empty status means success, and any other text is an error
                                // message. Deletions are applied and cleared before the save is
                                // attempted.
                                status = PriorityManager.DeleteData(deletedFormDataRows);

                                if (!string.IsNullOrEmpty(status))
                                {
                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(status, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    // Cancelling the bubble stops the form from processing the
                                    // press, so it stays in update mode with the user's data still
                                    // in it.
                                    SetBubbleEvent(false);
                                    return;
                                }
                                else
                                    PriorityManager.ClearDeletedData(Form);
                            }

                            List<PriorityEntry> formDataRows = PriorityManager.GetFormData(Form);

                            if (formDataRows.Count > 0)
                            {
                                status = PriorityManager.SaveData(formDataRows);

                                if (!string.IsNullOrEmpty(status))
                                {
                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(status, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    SetBubbleEvent(false);
                                    return;
                                }
                                else
                                {
                                    // Reloading happens only when there were rows to save. If the
                                    // form held none, it is left as it is.
                                    List<PriorityEntry> DatabaseDataRows = PriorityManager.GetDatabaseData();
                                    PriorityManager.LoadData(Form, DatabaseDataRows);
                                    PriorityManager.AddEmptyRow(Form);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from any step are reported the same way as a status error
                            // rather than being passed to the caller.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            return;
                        }
                        finally
                        {
                            // This also runs on the early returns, so the form is never left
                            // frozen.
                            Form.Freeze(false);
                        }
                    }
                }
                finally
                {
                    // Runs after the form is unfrozen, because the inner try is nested inside this
                    // one.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Filters the events by form type, so only "DORBEFEN_Priority" forms reach
        /// OnItemPressedBefore.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_Priority";
            }
            catch
            {
                throw;
            }
        }
    }
}
