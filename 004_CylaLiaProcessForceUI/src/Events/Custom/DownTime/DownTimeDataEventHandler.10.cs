/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_DownTime" form through a
 * down-time document made by UdoFactoryClass. The before-add and before-update handlers create
 * that document, fill it from the form and let it check and adjust the form, cancelling the event
 * through SetBubbleEvent when it reports failure. They keep the form and document in the fields
 * tempForm and tempUdo. The matching after handlers then call AfterUpdate with the action's
 * success flag on that same document and write its state back to the form, so each after handler
 * relies on its before handler having run first.
 */
using CylaLia.Core.SQL.Builder;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Dialogs;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder;
using CylaLia.ProcessForce.UI.Forms.UDE.ProductionOrder;
using CylaLia.ProcessForce.UI.Forms.UDF;
using CylaLia.ProcessForce.UI.SAP;
using System;
using static CylaLia.ProcessForce.API.Core.Enums;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new record before it is saved. If LoadToFormBeforeAdd returns false, the
        /// document's ErrorDescription is shown in the status bar and used as the reason for
        /// cancelling the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;

            try
            {
                // The form and document are stored in fields rather than locals because
                // OnFormDataAddAfter reuses them once the add finishes.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTimeDocument) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(businessForm, true);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeAdd(businessForm)))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false, ((IUDOBean)tempUdo).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, after it is shown and registered, so a
                // failed check never lets the record through.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezes the form on every path, including after a cancel or an exception.
                businessForm.Freeze(false);
            }
        }

        /// <summary>
        /// Finishes an add by clearing the form's user data sources and then letting the stored
        /// document react to the outcome.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;
            try
            {
                // The count is read once before the loop. With three sources, indexes 0, 1 and 2
                // are each set to an empty string.
                int nrUdSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                SAPbouiCOM.UserDataSources udss = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

                for (int udn = 0; udn < nrUdSources; udn++)
                {
                    udss.Item(udn).Value = "";
                }
                // Releases the COM reference to the collection once the clearing is done.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udss);
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // The document is written back to tempForm, the form found in
                    // OnFormDataAddBefore, not to CurrentForm.
                    var result = (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is unfrozen here too, so a failure while writing back doesn't leave
                    // it frozen. The error is only reported and not rethrown.
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged any error raised while clearing the data sources.
                throw;
            }
        }

        /// <summary>
        /// Mirrors the before-add check for updates, but reads from and writes to the looked-up
        /// tempForm. It has no finally block that unfreezes the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTimeDocument) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    // A false result from LoadToFormBeforeUpdate cancels the update, with
                    // ErrorDescription as the reason.
                    SetBubbleEvent(false, ((IUDOBean)tempUdo).ErrorDescription);
                }

            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Finishes an update and flags the form through a user data source named "Load".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is swallowed, so the rest of the handler runs whether
                    // or not the source could be added.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {

                }

                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // As after an add, AfterUpdate gets ActionSuccess and the document reloads
                    // into tempForm. Errors are reported without rethrowing.
                    var result = (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Sets "Load" to "1" only after the reload attempt. A failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex)
                {
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Refuses a delete when the document's CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm.Freeze(true);
                // This local tempUdo hides the field of the same name, so a delete check leaves
                // the stored document from add or update untouched.
                IDownTime tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTimeDocument) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(businessForm);
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)tempUdo).ErrorDescription);
                    // Unlike add and update, the cancel passes no reason text. The message appears
                    // only in the status bar.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                businessForm.Freeze(false);
            }
        }

        /// <summary>
        /// Lets a freshly loaded record adjust the form through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm.Freeze(true);
                IDownTime downTime = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DownTimeDocument) as IDownTime;
                (downTime as UIUDOBean).LoadFromForm(businessForm);
                (downTime as UIUDOBean).LoadToFormAfterLoad(businessForm);
                // Puts the form back in OK mode so the values written during loading don't mark
                // the record as changed. A form in view mode is left as it is.
                if (businessForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    businessForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown and registered but do not cancel the event.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessForm.Freeze(false);
            }
        }
    }
}
