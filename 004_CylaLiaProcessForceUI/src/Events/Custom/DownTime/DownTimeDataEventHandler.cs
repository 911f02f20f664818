/*
 * Checks and syncs a down-time document with its SAP Business One form during the add, update,
 * delete and load data events. Each Before handler builds a new down-time object from the factory
 * and fills it from the form. If that object's check fails or throws, the handler cancels the
 * event by passing false to SetBubbleEvent. The add and update After handlers reuse the object
 * kept in tempUdo to finish the save and write its state back into the form. Delete and load use
 * only a local object, and every handler reports errors on the status bar and registers them with
 * ExceptionHandler.
 */
using System;
using DiApi = CylaLia.Core.DI;
using UiApi = SAPbouiCOM;
using System.Windows.Threading;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.DownTime;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Handles data events of the form registered as DORBEFEN_DownTime. State flows between event
    /// pairs through tempUdo and tempForm, so an After handler relies on the matching Before
    /// handler having run first.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            UiApi.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // A new object is created for every add and replaces whatever tempUdo held from an
                // earlier event, so OnFormDataAddAfter works on this one.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DOWNTIME) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add and passes the object's ErrorDescription as the
                // reason; the finally block still unfreezes the form.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An exception during preparation also cancels the add, so a record is never saved
                // after a failed check.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Relies on tempUdo set by OnFormDataAddBefore. tempForm is taken from the current form of
        /// this event before the form is reloaded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every user data source on the form is reset to an empty string before the form is
            // reloaded from the saved object.
            int userDatasourcesCount = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;

            var userDatasources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

            for (int i = 0; i < userDatasourcesCount; i++)
            {
                userDatasources.Item(i).Value = "";
            }

            // Only the collection wrapper is released; the form itself is still used below.
            DiApi.Tools.Memory.ReleaseComObject(userDatasources);

            // tempForm is overwritten with this event's form so that AfterUpdate and LoadToForm
            // act on the form that was just saved.
            tempForm = businessObjectInfo.CurrentForm;

            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so both the success path and the catch unfreeze
                // the form themselves.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is found by its UID and kept in tempForm, which OnFormDataUpdateAfter
                // later reloads.
                this.tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DOWNTIME) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);

                // A false result cancels the update. Unlike the add path there is no early return,
                // but nothing follows inside the try.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the Load user data source is ignored, so the save
                // steps below still run.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", UiApi.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }

            // This relies on tempUdo and tempForm from OnFormDataUpdateBefore. If that handler
            // never ran or threw early, these calls fail and land in the catch.
            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // The Load source is set to "1" only after the form has been reloaded, and any
                // failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            UiApi.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen during the check, and the finally block releases it on
                // every path.
                form.Freeze(true);
                // A local object is used, so deleting leaves tempUdo and tempForm untouched for
                // the add and update handlers.
                IDownTime udoWorkCenter = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DOWNTIME) as IDownTime;
                (udoWorkCenter as UIUDOBean).LoadFromForm(form);

                // When CanDelete returns false, the delete is cancelled with no reason passed to
                // SetBubbleEvent, unlike the add and update handlers.
                if (!udoWorkCenter.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoWorkCenter.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            UiApi.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This also uses a local object. LoadFromForm is called here without the second
                // argument that the add and update handlers pass.
                IDownTime udoWorkCenter = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DOWNTIME) as IDownTime;
                (udoWorkCenter as UIUDOBean).LoadFromForm(form);
                (udoWorkCenter as UIUDOBean).LoadToFormAfterLoad(form);

                // View mode is kept; any other mode is set to OK mode after the record is loaded
                // into the form.
                if (form.Mode != UiApi.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = UiApi.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and registered, but the event is not cancelled because the
                // data is already loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); }
        }
    }
}
