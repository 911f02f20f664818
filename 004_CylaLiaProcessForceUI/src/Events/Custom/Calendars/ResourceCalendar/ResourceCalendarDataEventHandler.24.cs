/*
 * Checks and syncs resource calendar records on DORBEFEN_RscCalendar forms around the add, update,
 * delete and load data events. Each handler gets a new resource calendar object from the factory
 * and fills it from the form. The object then checks or rewrites the form data, and the handler
 * calls SetBubbleEvent(false) to stop the event when that step fails or throws. The update pair
 * shares state: the before-handler stores the form and object in tempForm and tempUdo, and the
 * after-handler reuses them, so it relies on the before-handler having run for the same update.
 * The form is frozen around each step so its redraw is held until the changes are done.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The object checks the form before the add; a false return from LoadToFormBeforeAdd shows
        /// the object's ErrorDescription and blocks the add. The finally block unfreezes the form
        /// on every path, including the exception path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (Udo as UIUDOBean).LoadFromForm(form, true);
                if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { Udo.ErrorDescription });
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// After an add, clears the ORCL_RscNm user data source; any error while doing so is
        /// swallowed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch
            { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields because OnFormDataUpdateAfter reads them. When the check
                // passes, the form stays frozen after this handler returns and is only unfrozen in
                // the after-handler.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Null-checked before unfreezing, as the exception may arise before a form has
                // been stored.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the object prepared in the before-handler back to the form, then releases the
            // freeze that handler left on.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Rescheduling is offered only when the update succeeded. MessageBox returns the
            // 1-based index of the pressed button, so 1 means the first button, Yes.
            if (businessObjectInfo.ActionSuccess)
            {
                if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    // Opens the DORBEFEN_MORSched form and sets resource_f and resource_t to the
                    // same code. For example, code R01 gives the range R01 to R01, which limits
                    // that form to this one resource.
                    UserDataSources uds = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;
                    uds.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    uds.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (Udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the delete goes ahead. On false, the error is shown
                // and the delete is blocked; otherwise the ORCL_RscNm source is cleared and any
                // error from that is ignored.
                if (!Udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { Udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo) { }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (Udo as UIUDOBean).LoadFromForm(form);
                (Udo as UIUDOBean).LoadToFormAfterLoad(form);
                // LoadToFormAfterLoad writes values into the form, so the mode is reset to OK
                // afterwards so the loaded record is not shown as changed. A form in view mode is
                // left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only the form type is compared, so every data event raised by a DORBEFEN_RscCalendar
        /// form is routed to these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }
    }
}
