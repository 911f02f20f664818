/*
 * Checks and refreshes downtime records on the DORBEFEN_DownTime form through its data events,
 * with each handler getting a new IDownTime from the factory and filling it from the form. The add
 * and update handlers share state: the before handler stores the form in tempForm and the filled
 * document in tempUdo. The matching after handler reuses both to run AfterUpdate with the action's
 * success flag and write the document back to the form, so each after handler needs its before
 * handler to have run first. The delete and load handlers use only local variables. Each handler
 * reports errors on the status bar and registers them with ExceptionHandler, and the before
 * handlers also cancel the action.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Runs the data events of the DORBEFEN_DownTime form, checking each record before add, update and
    /// delete and cancelling the action with an error message when a check fails.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler: ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in tempForm so OnFormDataAddAfter writes the saved document back to this same
            // form.
            tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectType: ObjectTypes.DowntimeObject) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                
                // LoadToFormBeforeAdd returns false when the document rejects the add, and its
                // ErrorDescription then becomes both the status bar text and the reason given with
                // the cancelled bubble event.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, tempUdo.ErrorDescription);

                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An exception while building or checking the document also cancels the add, so
                // the record is not saved.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs whether the check passed, failed or threw, so the form is left unfrozen in
                // every case.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The count is read once before the loop, and every user data source value is then
            // blanked after the add, e.g. three sources give indexes 0, 1 and 2.
            int count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
            var nameValuesDataSource = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

            for (int i = 0; i < count; i++)
            {
                nameValuesDataSource.Item(i).Value = "";
            }
            // Releases the COM wrapper of the user data source collection once clearing is done.
            Memory.ReleaseComObject(nameValuesDataSource);

            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezing here too matters because a throw from AfterUpdate or LoadToForm skips
                // the unfreeze inside the try.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its UID through the application rather than taken from
                // CurrentForm, and is kept for OnFormDataUpdateAfter.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectType: ObjectTypes.DowntimeObject) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short-number user data source named Load with length 1, and any exception
                // from Add is swallowed so the update handling goes on.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Load is set to 1 only after the document has been written back to the form, and
                // a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

                
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This local tempForm hides the shared one, so deleting leaves the state kept for the
            // after handlers untouched.
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IDownTime tempDoc = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectType: ObjectTypes.DowntimeObject) as IDownTime;
                (tempDoc as UIUDOBean).LoadFromForm(tempForm);
                
                // When CanDelete returns false the delete is cancelled, but SetBubbleEvent gets no
                // reason, so ErrorDescription shows only on the status bar.
                if (!tempDoc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempDoc.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                // After a record loads, a new document is filled from the form and handed back to
                // it through LoadToFormAfterLoad before the mode is set.
                IDownTime tempDoc = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectType: ObjectTypes.DowntimeObject) as IDownTime;
                (tempDoc as UIUDOBean).LoadFromForm(tempForm);
                (tempDoc as UIUDOBean).LoadToFormAfterLoad(tempForm);

                //II.2. Check if form mode is not VIEW_MODE then set form mode to OK 
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only reported and logged, and unlike the before handlers nothing
                // is cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
    }
}
