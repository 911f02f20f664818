/*
 * Runs before the default handling of button "1" on this form, and only in update mode. It first
 * deletes the rows the form marks as deleted, then saves the form's rows. After a successful save
 * it reloads the database data into the form and appends an empty row. An error string returned by
 * DeleteData or SaveData, or any exception, is shown on the status bar. That error also cancels
 * the event through SetBubbleEvent(false), so the standard processing does not continue.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ClosingCode;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ClosingCode
{
    [EnableEvent("DORBEFEN_CloseCode")]
    internal class ClosingCodeEventHandler : ApplicationItemEvent
    {
        public ClosingCodeEventHandler()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var f = itemEvent.CurrentForm;
            try
            {
                // Other buttons and other form modes pass through untouched.
                if (itemEvent.ItemUID == "1" && f.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Freezing suppresses redraws during the reload. The finally block unfreezes
                    // the form even on every early return.
                    f.Freeze(true);
                    try
                    {
                        var result = "";

                        // delete user data
                        var deletedData = ClosingCodeManager.GetDeletedFormData(f);
                        if (deletedData.Count > 0)
                        {
                            result = ClosingCodeManager.DeleteData(deletedData);
                            if (!string.IsNullOrEmpty(result))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(result, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                this.SetBubbleEvent(false);
                                return;
                            }
                            // The deleted marks are cleared only after DeleteData returns an empty
                            // result, so a failed delete keeps them for the next press.
                            ClosingCodeManager.ClearDeletedData(f);
                        }

                        // add user data
                        var formData = ClosingCodeManager.GetFormData(f);
                        if (formData.Count > 0)
                        {
                            result = ClosingCodeManager.SaveData(formData);
                            if (!string.IsNullOrEmpty(result))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(result, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                this.SetBubbleEvent(false);
                                return;
                            }

                            // The reload and the added empty row happen only when there were form
                            // rows to save.
                            var dbData = ClosingCodeManager.GetDatabaseData();
                            ClosingCodeManager.LoadData(f, dbData);
                            ClosingCodeManager.AddEmptyRow(f);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Exceptions are handled the same way as error strings: the message is
                        // shown and the event is cancelled.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                        return;
                    }
                    finally
                    {
                        f.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(f);
            }
        }

        /// <summary>
        /// Filters events to the form type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CloseCode";
        }
    }
}
