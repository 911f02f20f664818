/*
 * Checks and synchronizes the resource calendar form with its UDO document around the add, update,
 * delete and load data events. Each before handler builds a fresh document through UdoFactoryClass
 * and fills it from the form. It then runs a check, and if the check fails it shows a status-bar
 * error and calls SetBubbleEvent(false) to cancel the action. Update is split across two events.
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo and leaves the form
 * frozen. OnFormDataUpdateAfter later reads both, writes the document back, unfreezes the form and
 * may offer rescheduling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;


namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        #region IBubbleEvent Members

        /// <summary>
        /// Only events from this form type reach the handlers below; all others are passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) =>
            businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";

        #endregion IBubbleEvent Members

        #region IApplicationDataEvent Members

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the document reads and writes the form; the finally
                // block unfreezes it on every path, including a cancelled add.
                currentForm.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                // LoadToFormBeforeAdd returning false cancels the add, and the document's
                // ErrorDescription is shown as the message detail.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                    udo.ErrorDescription);
                    currentForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Exceptions are shown, registered and also cancel the add.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // After an add, the ORCL_RscNm user data source is reset to empty; any failure
                // here is swallowed so it cannot affect the completed add.
                currentForm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both values are kept in fields because OnFormDataUpdateAfter reuses them. There
                // is no finally block here, so on success the form stays frozen until the after
                // event unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    // The form is unfrozen explicitly on this path because this method has no
                    // finally block to do it.
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // On an exception the form is unfrozen here, and the update is cancelled.
                tempForm?.Freeze(false);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document built in the before event is loaded back into the same form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // The reschedule prompt depends only on ActionSuccess, so it still appears if
            // reloading the form above threw.
            if (businessObjectInfo.ActionSuccess)
            {
                var showMsg = ConnectionHolder.Application.MessageBox(
                    Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1,
                    Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"));
                // MessageBox returns the 1-based index of the pressed button, so 1 means the first
                // button, "Yes".
                if (showMsg == 1)
                {
                    // Opens the "DORBEFEN_MORSched" form and sets both resource_f and resource_t
                    // to the updated calendar's resource code.
                    var form = FormDispatcher.Dispatch("DORBEFEN_MORSched");
                    var userDataSource = form.LoadForm().DataSources.UserDataSources;
                    userDataSource.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    userDataSource.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Here LoadFromForm is called without the true argument used for add and update.
                currentForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        udo.ErrorDescription);
                    SetBubbleEvent(false);
                    // The early return still passes through finally, so the form is unfrozen.
                    return;
                }

                try
                {
                    // ORCL_RscNm is cleared only when CanDelete allowed the deletion; errors from
                    // this step are swallowed.
                    currentForm.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                }
                catch
                {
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
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as IResourceCalendar;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                (udo as UIUDOBean).LoadToFormAfterLoad(currentForm);

                // Any mode other than view is forced to OK mode after loading; for example, update
                // mode becomes OK mode while view mode is kept.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and registered but, unlike the other handlers, do not
                // cancel the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        #endregion IApplicationDataEvent Members
    }
}
