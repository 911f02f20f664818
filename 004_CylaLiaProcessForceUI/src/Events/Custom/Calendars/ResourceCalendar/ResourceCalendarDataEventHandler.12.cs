/*
 * Handles the data events of forms of type "DORBEFEN_RscCalendar" by building a resource calendar
 * object from the form for each event. Before add, update and delete, the object is checked, and
 * on failure its error is shown and SetBubbleEvent(false) cancels the action. Update is split
 * across two events that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter for the same form. After a successful update, the user may open the
 * "DORBEFEN_MORSched" form for the calendar's resource. After a load, the object writes its values
 * back to the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscCalendar")]
    internal partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler()
        {
        }

        #region ApplicationDataEvent

        /// <summary>
        /// The object is filled from the form with LoadFromForm(form, true), and
        /// LoadToFormBeforeAdd returning false cancels the add with the object's ErrorDescription.
        /// An exception also cancels the add and is registered as well as shown. The finally
        /// unfreezes the form on every path, so the Freeze(false) in the failure branch repeats it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar resourceCalendar = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CalendarDocument) as IResourceCalendar;
                (resourceCalendar as UIUDOBean).LoadFromForm(form, true);
                if (!(resourceCalendar as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resourceCalendar.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after the add and clears the "ORCL_RscNm" user data source. Any exception here is
        /// swallowed, so the user never sees it.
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

        /// <summary>
        /// Unlike add, there is no finally here. On success the form stays frozen and the object
        /// stays in tempUdo, so OnFormDataUpdateAfter can write it back and unfreeze the form. Only
        /// the failure paths unfreeze it here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CalendarDocument) as IResourceCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                // The null check stops Freeze being called on a null form when the failure came
                // before any form was stored.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the tempUdo and tempForm values stored by OnFormDataUpdateBefore. If writing back
        /// fails, the error is shown, but the reschedule prompt below still runs when the update
        /// itself succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);

            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            // The prompt appears only when the update succeeded, not when only the write-back did.
            if (businessObjectInfo.ActionSuccess)
            {
                // MessageBox returns 1 for its first button, the translated "Yes", so only that
                // answer opens the schedule form.
                if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    // Setting resource_f and resource_t to the same code limits the range in the
                    // opened form to this calendar's resource.
                    UserDataSources resourceDS = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm().DataSources.UserDataSources;
                    resourceDS.Item("resource_f").Value = tempUdo.U_ResourceCode;
                    resourceDS.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
        }

        /// <summary>
        /// Here LoadFromForm is called without the second argument used in add and update. If
        /// CanDelete refuses, the delete is cancelled. Otherwise "ORCL_RscNm" is cleared before the
        /// delete goes on, and any error from clearing it is ignored.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar resourceCalendar = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CalendarDocument) as IResourceCalendar;
                (resourceCalendar as UIUDOBean).LoadFromForm(form);
                if (!resourceCalendar.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", resourceCalendar.ErrorDescription);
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
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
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

        /// <summary>
        /// LoadToFormAfterLoad writes the loaded object back into the form. Any mode other than
        /// view is then set to OK, which drops any update mode those writes may have caused. Errors
        /// are only reported, since nothing is cancelled after a load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCalendar resourceCalendar = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CalendarDocument) as IResourceCalendar;
                (resourceCalendar as UIUDOBean).LoadFromForm(form);
                (resourceCalendar as UIUDOBean).LoadToFormAfterLoad(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                { form.Mode = BoFormMode.fm_OK_MODE; }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for this form type, the same string given in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar";
        }

        #endregion ApplicationDataEvent
    }
}
