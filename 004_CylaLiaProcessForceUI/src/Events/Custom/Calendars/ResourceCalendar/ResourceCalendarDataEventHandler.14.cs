/*
 * Handles data events of the resource calendar form. Before add, update and delete it builds a
 * resource calendar object from the form and lets that object check or fill the form, and it
 * cancels the action with SetBubbleEvent(false) when a check fails or an exception is thrown.
 * After load it lets the object fill the form and puts editable forms in OK mode. Update is split
 * across two events: the before handler stores the form and object in the tempForm and tempUdo
 * fields and leaves the form frozen, and the after handler reuses them to refresh and unfreeze the
 * form. On a successful update it then offers to open rescheduling for that resource.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formUID = businessObjectInfo.CurrentForm;
            try
            {
                formUID.Freeze(true);
                var obj = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ceResourceCalendar) as IResourceCalendar;
                (obj as UIUDOBean).LoadFromForm(formUID, true);
                // LoadToFormBeforeAdd returns false when the object rejects the add; its
                // ErrorDescription is then shown and bubbling is stopped so the add does not go
                // ahead.
                if (!(obj as UIUDOBean).LoadToFormBeforeAdd(formUID))
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_AddError", obj.ErrorDescription);
                    formUID.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, after being shown on the status bar and
                // registered with the exception handler.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally block unfreezes the form on every path, including success.
                formUID.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formUID = businessObjectInfo.CurrentForm;
            try
            {
                // Any exception here is swallowed, so clearing ORCL_RscNm cannot disturb an add
                // that has already completed.
                formUID.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object go into fields because OnFormDataUpdateAfter reads them; on
                // success the form stays frozen here and is only unfrozen in that after handler.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ceResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // The null check covers an exception thrown before any form has been stored in the
                // field.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on tempForm and tempUdo set by OnFormDataUpdateBefore; the object writes its
            // values back to the form, and the form is unfrozen whether or not this succeeds.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // The reschedule question is only asked after a successful update; MessageBox returns
            // 1 for the first button, Yes.
            if (businessObjectInfo.ActionSuccess)
            {
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    // Opens the rescheduling form and sets both resource_f and resource_t to the
                    // updated calendar's resource code, so the range holds that single resource.
                    var userDataSources = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;

                    userDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    userDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formUID = businessObjectInfo.CurrentForm;
            try
            {
                formUID.Freeze(true);
                var bean = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ceResourceCalendar) as IResourceCalendar;
                (bean as UIUDOBean).LoadFromForm(formUID);
                // CanDelete decides whether the delete proceeds; if it refuses, its
                // ErrorDescription is shown and bubbling stops, and only an allowed delete clears
                // ORCL_RscNm.
                if (!bean.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_DeleteError", bean.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        formUID.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                formUID.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formUID = businessObjectInfo.CurrentForm;
            try
            {
                formUID.Freeze(true);
                var bean = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ceResourceCalendar) as IResourceCalendar;
                (bean as UIUDOBean).LoadFromForm(formUID);
                (bean as UIUDOBean).LoadToFormAfterLoad(formUID);
                // After the object fills the form, editable forms are set to OK mode so the load
                // does not leave the form in a changed state; forms in view mode keep that mode.
                if (formUID.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    formUID.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                formUID.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose type is DORBEFEN_RscCalendar.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
