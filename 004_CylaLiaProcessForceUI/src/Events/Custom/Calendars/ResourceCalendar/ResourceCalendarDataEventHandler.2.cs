/*
 * Handles data events for resource calendar forms by building a resource calendar document from
 * the form on add, update, delete and load, and letting that document validate or rewrite the
 * form. Each before handler cancels the event with SetBubbleEvent(false) when the document rejects
 * the data or an exception is thrown, and shows and registers the error. An update spans two calls
 * that share the tempForm and tempUdo fields. The before handler freezes the form and keeps the
 * document. The after handler writes the document back to the form, unfreezes it and may ask
 * whether to open another form. HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Logger;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [PFDebug]
    [EnableEvent("DORBEFEN_RscCalendar")]
    [Log(AttributeExclude = true)]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the form is read and rewritten. The finally block
                // unfreezes it whether validation passes, fails or throws.
                form.Freeze(true);
                // A new document is created for each event and filled from the form's current
                // values, so no state carries over between adds.
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;

                (udo as UIUDOBean).LoadFromForm(form, true);

                // A false result means the document rejected the data. Its ErrorDescription is
                // shown, and bubbling is turned off so the add is cancelled.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Clears the ORCL_RscNm user data source after an add. Any failure to reach it is
                // ignored, so it can never break the add.
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are stored in fields instead of locals because
                // OnFormDataUpdateAfter needs the same instances.
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form is not unfrozen here. It stays frozen until
                // OnFormDataUpdateAfter unfreezes it, so the two handlers must run in pairs on the
                // same form.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When validation fails, the update is cancelled and the form is unfrozen at once,
                // because no after step will reset it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                // An exception cancels the update, so the form is unfrozen here.
                tempForm?.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document validated before the update back to the form, then unfreezes it.
            // The catch also unfreezes so the form is not left frozen.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            // The question is only asked when the update succeeded. MessageBox returns 1 for the
            // first button, Yes, which is also the default. Any other answer skips opening the
            // form.
            if (businessObjectInfo.ActionSuccess && ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
            {
                // Loads the form dispatched under that type and sets both resource_f and
                // resource_t to the calendar's resource code, so both fields name this one
                // resource.
                var udsd = (CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null) as Form).DataSources.UserDataSources;
                udsd.Item("resource_f").Value = tempUdo.U_ResourceCode;
                udsd.Item("resource_t").Value = tempUdo.U_ResourceCode;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                // Whether a calendar may be deleted is decided by the document. When it refuses,
                // its ErrorDescription is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // Clears the ORCL_RscNm user data source only when the delete will go
                        // ahead. Any failure here is ignored.
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Puts the form back in OK mode after LoadToFormAfterLoad has written to it. A
                // form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_RscCalendar are handled. Every other form type falls
            // through to other handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
