/*
 * Handles the data events of the down-time document form. Before an add or update, it builds a
 * down-time document from the form, lets the document check and adjust the form, and cancels the
 * event with a status-bar error if that fails. The before-add and before-update handlers keep the
 * form and the document in tempForm and tempUdo. The matching after handlers reuse those two
 * fields to run AfterUpdate with the action's success flag and write the document back to the
 * form, so each after event relies on its before event having run first. The delete and load
 * handlers each build their own local document instead.
 */
#pragma warning disable

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{

    [EnableEvent("DORBEFEN_DownTime")]

    class DownTimeDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Runs before the form's record is added; setting the bubble event to false cancels the
        /// add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sapForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Kept in fields so that OnFormDataAddAfter can write this same document back
                    // to this same form.
                    tempForm = sapForm;
                    tempUdo = UdoFactoryClass.CreateDocument(objectTypes: ObjectTypes.ProductionOpearationDownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(sapForm, true);
                    // A false result cancels the add, and the document's ErrorDescription is shown
                    // on the status bar and passed as the cancel message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or checking the document also cancels the add,
                    // after it is shown and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on every path, including a cancel, so the form is never left frozen by
                    // this handler.
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Runs after an add and depends on tempForm and tempUdo set by OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The count is read once and the loop then blanks every user data source on the
                // form, which clears user-held values before the document is reloaded.
                int userDataSourceCount = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                UserDataSources userDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                for (int i = 0; i < userDataSourceCount; i++)
                {
                    userDataSources.Item(i).Value = "";
                }
                // The collection is released only after the loop, because the loop still uses it.
                Memory.ReleaseComObject(userDataSources);
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success and the error path, since there is
                    // no finally block here.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // Errors here are reported but do not cancel anything, because the add has
                    // already happened.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Same flow as the add check, except that the form is looked up by FormUID through the
        /// application instead of taken from CurrentForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo = UdoFactoryClass.CreateDocument(objectTypes: ObjectTypes.ProductionOpearationDownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        // Cancels the update and carries the document's error text as the cancel
                        // message.
                        this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Runs after an update and reuses the document and form stored by OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character "Load" user data source; the empty catch lets later
                    // updates on the same form continue if this add fails.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex) { }
                // The document is told whether the update succeeded and is then written back to
                // the stored form.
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
                    // Sets "Load" to "1" only after the reload attempt; a failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs before a delete and uses a local document, so it leaves tempForm and tempUdo
        /// untouched.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sapForm = businessObjectInfo.CurrentForm;
                try
                {
                    sapForm.Freeze(true);
                    IDownTime udo = UdoFactoryClass.CreateDocument(objectTypes: ObjectTypes.ProductionOpearationDownTime) as IDownTime;
                    (udo as UIUDOBean).LoadFromForm(sapForm);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        // Unlike the add and update checks, the delete is cancelled without
                        // passing a message.
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds a local document from the freshly loaded record and lets it adjust the form,
        /// inside one freeze.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form sapForm = businessObjectInfo.CurrentForm;
                try
                {
                    sapForm.Freeze(true);
                    IDownTime udo = UdoFactoryClass.CreateDocument(objectTypes: ObjectTypes.ProductionOpearationDownTime) as IDownTime;
                    (udo as UIUDOBean).LoadFromForm(sapForm);
                    (udo as UIUDOBean).LoadToFormAfterLoad(sapForm);
                    // Puts the form into OK mode after loading, except when it is in view mode,
                    // which is left as it is.
                    if (sapForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        sapForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // A failed load is shown and registered but not cancelled, and the finally
                    // block still unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
