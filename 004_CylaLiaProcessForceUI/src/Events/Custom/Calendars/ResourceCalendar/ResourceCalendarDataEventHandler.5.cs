/*
 * Handles business-object data events for forms of type "DORBEFEN_RscCalendar" by copying form
 * data into a resource-calendar object built by UdoFactoryClass. Before an add, update or delete,
 * the object checks the data, and a failure or an exception cancels the event with
 * SetBubbleEvent(false). An update runs in two steps that share the instance members tempForm and
 * tempUdo: the before handler fills them and leaves the form frozen, and the after handler writes
 * the object back, unfreezes the form and may offer rescheduling. After an add, and before an
 * allowed delete, the "ORCL_RscNm" user data source is cleared.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while the object is filled from it and LoadToFormBeforeAdd runs. A
        /// false result shows ErrorDescription and cancels the add. The finally block unfreezes the
        /// form on every path, including after an exception.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A local object is used here because nothing has to survive until the after-add
                // event, unlike the update pair.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Any exception is swallowed, so a failure to clear this value does not affect the
                // add that has already completed.
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }
        /// <summary>
        /// The form is left frozen on success, and OnFormDataUpdateAfter unfreezes it. There is no
        /// finally block, so the failure branch and the catch block each unfreeze the form
        /// themselves.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept on the instance because OnFormDataUpdateAfter reads both tempForm and
                // tempUdo, so this handler must run first.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                // The null-conditional call covers the case where tempForm was never assigned
                // before the exception.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
        }
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the object prepared in OnFormDataUpdateBefore back to the form and then
            // releases the freeze that handler left in place.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            // The prompt appears only when the update succeeded. MessageBox returns the number of
            // the pressed button, so choosing "Yes", the first button, returns 1 and the
            // scheduling form opens.
            if (businessObjectInfo.ActionSuccess && ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
            {
                // Sets both resource_f and resource_t to the same code, so the scheduling form
                // opens with a range that covers just this one resource.
                var ds = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;
                ds.Item("resource_f").Value = tempUdo.U_ResourceCode;
                ds.Item("resource_t").Value = tempUdo.U_ResourceCode;
            }
        }
        /// <summary>
        /// Asks the object whether it can be deleted. A refusal shows ErrorDescription and cancels
        /// the delete. Otherwise "ORCL_RscNm" is cleared before the delete proceeds, and errors
        /// from clearing it are ignored.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Nothing is prepared before a load. All the work happens in OnFormDataLoadAfter.
        /// </summary>
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Writing values back to the form can mark it as changed, so the form is reset to
                // OK mode. A form in view mode keeps that mode and stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only events whose FormTypeEx equals "DORBEFEN_RscCalendar" reach this handler, which is
        /// the same form type named in EnableEvent.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
    }
}
