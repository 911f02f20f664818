/*
 * Runs business-object data events for forms of type DORBEFEN_RscCalendar, passing form contents
 * through a resource calendar document object. Before add, update and delete, the document is
 * loaded from the form and checked, and a failed check or an exception cancels the action with
 * SetBubbleEvent(false) after a status-bar error. The update pair shares tempForm and tempUdo: the
 * before-event sets both and leaves the form frozen, and the after-event writes the document back,
 * unfreezes and may open the rescheduling form. Each handler freezes the form while it works.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    [Log("extreeme")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is built for each event and filled from the form;
                // isFormModeChange is passed as true, while the delete and load handlers omit it.
                IResourceCalendar document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSC) as IResourceCalendar;
                (document as API.Core.UIUDOBean).LoadFromForm(form, isFormModeChange: true);
                // LoadToFormBeforeAdd returns false when the add must not go ahead; the reason is
                // then read from ErrorDescription on the same object.
                if (!(document as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { (document as API.Core.IUDOBean).ErrorDescription });
                    form.Freeze(false);
                    // Setting bubble to false stops the add, so the record is not saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on success, rejection and exception alike, so the form never stays frozen
                // after this handler.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            { form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = string.Empty; }
            catch
            { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields so OnFormDataUpdateAfter can reach the same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                // On success the freeze is kept on purpose; OnFormDataUpdateAfter unfreezes the
                // form.
                tempForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSC) as IResourceCalendar;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, isFormModeChange: true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { (tempUdo as API.Core.IUDOBean).ErrorDescription });
                    // A rejected update gets no after-event to release the freeze, so the form is
                    // unfrozen here.
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The update will not proceed and no after-event will release the freeze, so unfreeze here.
                tempForm?.Freeze(false);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezes before reporting, so the error shows on a usable form.
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // The prompt appears only after a successful update; MessageBox returns the 1-based
            // index of the button pressed, so 1 means the first button, Yes.
            if (businessObjectInfo.ActionSuccess && Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"),
                        1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), string.Empty) == 1)
            { //Yes selected
                // Opens the rescheduling form and limits its resource range to the one updated
                // resource, since from and to get the same code.
                var uds = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
                uds.Item("resource_f").Value = tempUdo.U_ResourceCode;
                uds.Item("resource_t").Value = tempUdo.U_ResourceCode;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSC) as IResourceCalendar;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                // Delete loads the document without the form-mode flag and asks it whether the
                // record may be removed; ErrorDescription holds the reason if not.
                if (!document.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { document.ErrorDescription });
                    SetBubbleEvent(false);
                }
                else
                {
                    // Cleared only when the delete is allowed; errors while clearing are ignored
                    // and do not block the delete.
                    try
                    { form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = string.Empty; }
                    catch
                    { }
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

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSC) as IResourceCalendar;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // After loading, the mode is set to OK so the form counts as unchanged, while a
                // form in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                // Load errors are reported but the load is not cancelled; the form still unfreezes
                // in finally.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx exactly matches the type named in the
            // EnableEvent attribute are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
