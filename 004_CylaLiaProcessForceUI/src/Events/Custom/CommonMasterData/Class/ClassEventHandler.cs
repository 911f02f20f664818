/*
 * Handles a press of item "1" while the Class form is in update mode, and persists the grid
 * contents through ClassManager before the default processing runs. Deleted entries are removed
 * first and the deletion buffer is cleared. The remaining form entries are then saved, the grid is
 * reloaded from the database, and an empty row is appended. An error message from a delete or
 * save, or any exception, is shown on the status bar and cancels the press by turning off event
 * bubbling. HandleEvent limits the handler to the DORBEFEN_Class form type.
 */
using CylaLia.Core.Attributes.DBObjects;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Metadata;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Class
{
    [EnableEvent("DORBEFEN_Class")]
    internal class ClassEventHandler : ApplicationItemEvent
    {
        public ClassEventHandler()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            try
            {
                if(itemEvent.ItemUID == "1" && frm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Freezing stops the form from repainting while rows are rewritten. The inner
                    // finally unfreezes it even after an early return.
                    frm.Freeze(true);
                    try
                    {
                        string error = "";
                        // Deletions run before saves. ClearDeletedData runs only after a delete
                        // that returned no error, so a failed delete keeps its entries.
                        List<ClassEntry> deletedFormData = ClassManager.GetDeletedFormData(frm);
                        if(deletedFormData.Count > 0)
                        {
                            error = ClassManager.DeleteData(deletedFormData);
                            if (!string.IsNullOrEmpty(error))
                            {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                // Setting bubbling to false stops the application's own handling
                                // of this press after the error.
                                SetBubbleEvent(false);
                                return;
                            }
                            ClassManager.ClearDeletedData(frm);
                        }
                        
                        List<ClassEntry> formData = ClassManager.GetFormData(frm);
                        if(formData.Count > 0)
                        {
                            error = ClassManager.SaveData(formData);
                            if (!string.IsNullOrEmpty(error))
                            {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(error, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            // Reloading replaces the form rows with what the database now holds,
                            // and AddEmptyRow puts back a blank row for new input. This happens
                            // only when there was form data to save.
                            List<ClassEntry> databaseData = ClassManager.GetDatabaseData();
                            ClassManager.LoadData(frm, databaseData);
                            ClassManager.AddEmptyRow(frm);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            finally
            {
                // The form reference is released whether or not the item and mode matched.
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the DORBEFEN_Class form type, the same type named in the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_Class";
        }
    }
}
