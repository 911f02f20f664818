/*
 * Checks and syncs a resource calendar document with its SAP Business One form around add, update,
 * delete and load, by copying form data into a new calendar object that either accepts or refuses
 * the action. The add, update and delete before-handlers freeze the form and build that object;
 * when it refuses or an exception occurs, they show a status-bar error and call
 * SetBubbleEvent(false). Update is split across two calls that share the tempForm and tempUdo
 * members, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same update.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the form is read and possibly rewritten; the
                // finally block lifts it whether the add passes, is refused or throws.
                form.Freeze(true);

                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSCL) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result means the calendar refused the add; its ErrorDescription gives
                // the message, and SetBubbleEvent(false) signals that the add should not proceed.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Any exception from this lookup or assignment is swallowed, so it cannot disturb
                // the add that has already completed.
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are members, not locals, because OnFormDataUpdateAfter reads both.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSCL) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // If this check passes, the form is not unfrozen here. It stays frozen until
                // OnFormDataUpdateAfter writes the object back.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // The null-conditional covers an exception raised before tempForm was assigned.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // This call undoes the Freeze(true) that OnFormDataUpdateBefore left in place.
                tempForm.Freeze(false);
            }
            catch (System.Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }

            // The reschedule prompt depends only on whether the update succeeded, not on whether
            // the write-back above threw.
            if (businessObjectInfo.ActionSuccess)
            {
                // MessageBox returns the 1-based number of the pressed button, so 1 means the
                // first button, the "Yes" label.
                if (
                           ConnectionHolder.Application.MessageBox(
                           CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"),
                           1,
                           CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"),
                           CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"),
                           string.Empty) == 1)
                {
                    // Setting both the from and to resource to this calendar's code limits the
                    // range to one resource: for code R1, the range is R1 to R1.
                    var userDataSources = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm(null).DataSources.UserDataSources;
                    userDataSources.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    userDataSources.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }

            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSCL) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(form);

                if (tempUdo.CanDelete() == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // The field is cleared only when the delete is allowed, and a failure here
                        // is ignored so it cannot block the delete.
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unlike the update pair, the freeze is lifted in the same call that set it.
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
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ORSCL) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // LoadToFormAfterLoad may have written values to the form. An editable form is
                // reset to OK mode so those values are not treated as unsaved edits, and view mode
                // is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception exception)
            {
                // Load errors are reported and registered, but nothing is blocked.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_RscCalendar reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            => businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
    }
}
