/*
 * Saves the Class form when item "1" is pressed in update mode, before the default press action
 * runs. Through ClassManager it first deletes the rows queued in the form and clears that queue,
 * then saves the form's rows, reloads them from the database and appends an empty row. Any error
 * message or exception is shown on the status bar, and SetBubbleEvent(false) is called on that
 * path. HandleEvent limits the handler to the "DORBEFEN_Class" form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Class
{
    [EnableEvent("DORBEFEN_Class")]
    class ClassEventHandler : ApplicationItemEvent
    {
        public ClassEventHandler() { }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form activeForm = itemEvent.CurrentForm;
            try
            {
                // In any other mode, or for any other item, the press passes through untouched.
                if (itemEvent.ItemUID == "1" && activeForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    activeForm.Freeze(true);
                    try
                    {
                        string error = "";
                        var deletedData = ClassManager.GetDeletedFormData(activeForm);
                        // The queue is cleared only after DeleteData returns no error, so a failed
                        // delete leaves the queued rows in place and stops before any save.
                        if (deletedData.Count > 0)
                        {
                            error = ClassManager.DeleteData(deletedData);
                            if (!string.IsNullOrEmpty(error))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                // Called on each failure path together with the status bar message
                                // before returning.
                                SetBubbleEvent(false);
                                return;
                            }
                            ClassManager.ClearDeletedData(activeForm);
                        }
                        var formData = ClassManager.GetFormData(activeForm);
                        // When GetFormData returns nothing, the reload and empty-row steps are
                        // skipped as well.
                        if (formData.Count > 0)
                        {
                            error = ClassManager.SaveData(formData);
                            if (!string.IsNullOrEmpty(error))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // The reload and AddEmptyRow run only after a successful save; the
                            // appended row becomes the last row, which the context menu
                            // initializer keeps undeletable.
                            var dbData = ClassManager.GetDatabaseData();
                            ClassManager.LoadData(activeForm, dbData);
                            ClassManager.AddEmptyRow(activeForm);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from any ClassManager call are reported the same way as
                        // returned errors.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;

                    }
                    finally
                    {
                        // This inner finally unfreezes the form on every path taken after the
                        // freeze.
                        activeForm.Freeze(false);
                    }
                }
            }
            finally
            {
                // The outer finally releases the form wrapper whether or not the save branch ran.
                Memory.ReleaseComObject(activeForm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Class";
        }
    }
}
