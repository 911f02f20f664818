/*
 * Checks and syncs DownTime documents on one form as data is added, updated, deleted or loaded.
 * Each handler builds an IDownTime through the factory and fills it from the form. Add and update
 * are split in two: the Before handler fills the shared tempUdo field, and update also stores the
 * form in tempForm. The matching After handler reuses those fields, so it depends on its Before
 * handler having run first for the same action. A failed check or an exception sets the bubble
 * flag to false, which cancels the action.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DownTime;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Ties these handlers to the "DORBEFEN_DownTime" event id.
    /// </summary>
    [Core.UI.Attributes.EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeDataEventHandler:ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {                
                // The filled object is kept in tempUdo so that OnFormDataAddAfter can call
                // AfterUpdate on it and write it back to the form.
                tempUdo =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDownTime) as
                        IDownTime;
                            ((tempUdo as UIUDOBean)).LoadFromForm(form, true);
                          

                            // A false result means the add is refused; ErrorDescription holds the
                            // reason, which is shown and also passed on with the cancel.
                            if (!((tempUdo as UIUDOBean)).LoadToFormBeforeAdd(form))
                            {
                                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                                                                               ((tempUdo)).ErrorDescription);

                                SetBubbleEvent(false, ((tempUdo)).ErrorDescription);
                            }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                                                               (ex.Message));
                // The error is logged as well as shown, and then the add is cancelled, so a crash
                // never lets a half-checked record be saved.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Placed in finally so the form is unfrozen whether or not the check or factory
                // call threw.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every user data source value is blanked before the saved object is loaded back. With
            // three sources, indices 0, 1 and 2 become "".
            SAPbouiCOM.UserDataSources uds;
            var f = businessObjectInfo.CurrentForm;
            var l = f.DataSources.UserDataSources.Count;
            uds = f.DataSources.UserDataSources;
            for (int i = 0; i < l; i++)
                uds.Item(i).Value = "";
            // The COM wrapper for the collection is released once the loop is done; the object is
            // not used after this line.
            Core.DI.Tools.Memory.ReleaseComObject(uds);
            try
            {
                ((tempUdo as UDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((tempUdo as UIUDOBean)).LoadToForm(f);
                // Both the success path and the catch unfreeze the form, so it is not left frozen
                // after an error.
                f.Freeze(false);
            }
            catch (Exception ex)
            {
                f.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                     ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);


            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is found by its FormUID and stored in tempForm, because
                // OnFormDataUpdateAfter works through this field rather than through
                // businessObjectInfo.
                tempForm =
                   Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                        tempUdo =
                            API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDownTime) as
                                IDownTime;
                        ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                        
                            // A false result cancels the update, and the object's ErrorDescription
                            // is shown and passed on.
                            if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                            {
                                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                               ((tempUdo)).ErrorDescription);

                                SetBubbleEvent(false, ((tempUdo)).ErrorDescription);
                            }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                               ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                SetBubbleEvent(false, ex.Message);

            }
         }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               // Adds a one-digit "Load" user data source. Any failure here is ignored by the
               // empty catch, so the update work below still runs.
               businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load",
                                                                               SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // Runs with the object stored by OnFormDataUpdateBefore and gets the save result from
            // ActionSuccess.
            try
            {
                ((tempUdo as UDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                
                ((tempUdo as UIUDOBean)).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                     ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);


            }

            try
            {
                // "Load" is set to "1" only after the reload has been tried, and any failure is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A delete is checked against a new IDownTime object and does not use the shared tempUdo
        /// field.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                
                    form.Freeze(true);
                    var T1 =
                        API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDownTime) as
                            IDownTime;

                    ((T1 as UIUDOBean)).LoadFromForm(form);
                   

                    // If CanDelete returns false, the delete is cancelled and ErrorDescription is
                    // shown, but it is not passed to SetBubbleEvent.
                    if (!((T1)).CanDelete())
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((T1)).ErrorDescription);
                        SetBubbleEvent(false);

                    }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                    // The form is frozen while it is read and written, and the finally block
                    // unfreezes it.
                    form.Freeze(true);
                    var T1 = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDownTime) as IDownTime;
                    ((T1 as UIUDOBean)).LoadFromForm(form);
                    ((T1 as UIUDOBean)).LoadToFormAfterLoad(form);
                    // After LoadToFormAfterLoad writes to the form, the mode is reset to OK unless
                    // the form is in view mode, which is left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                // Load errors are only shown and logged; no bubble flag is set, so the load is not
                // cancelled.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
