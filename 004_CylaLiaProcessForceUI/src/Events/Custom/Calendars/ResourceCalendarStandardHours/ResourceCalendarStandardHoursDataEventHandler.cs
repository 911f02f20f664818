/*
 * Checks the working hours of a resource calendar form before they are saved. Before an update, it
 * loads the form into a document object and checks each weekday's start and end times; it then
 * either rejects the save with a translated message or writes the document back to the form. The
 * form and document are kept in TemporaryForm and TemporaryUdo so the after-update handler can
 * finish with the same objects, then unfreeze and release the form. After a load, a separate
 * document refreshes the form and puts it back into OK mode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.StandardHours;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    internal partial class ResourceCalendarStandardHoursDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarStandardHoursDataEventHandler()
        {
            // Starts as an empty string, so reading the message before any validation gives ""
            // rather than null.
            LastValidationError = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataUpdateAfter works on this same form and
                // document.
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCalendarStandardHours);
                try
                {
                    // On the success path the form stays frozen after this method returns; the
                    // finally block in OnFormDataUpdateAfter unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                    // On failure the form is unfrozen and released here, because the freeze is
                    // otherwise undone only in the after-update handler.
                    if (!Validate(TemporaryUdo))
                    {
                        TemporaryForm.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                        SetBubbleEvent(false, LastValidationError);
                        return;
                    }

                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // An exception is handled like a validation failure, but the exception message
                    // is passed instead of LastValidationError.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                // Only errors raised before the inner try reach this point, such as reading
                // CurrentForm or creating the document, and they are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterUpdate receives ActionSuccess, so the document can react differently when
                // the save did not succeed.
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Balances the Freeze(true) left in place by OnFormDataUpdateBefore, whether
                    // or not AfterUpdate or LoadToForm threw.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // Uses a local document rather than TemporaryUdo, so a data load does not
                // overwrite the state an update is still using.
                IResourceCalendarStandardHours udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCalendarStandardHours);
                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    udo.LoadToFormAfterLoad(form);
                    // The mode is reset to OK only when the form is not in view mode; view mode is
                    // left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Restricts every handler in this class to forms of this one type.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalStdHrs";
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool Validate(IResourceCalendarStandardHours udo)
        {
            // Cleared first, so a message from an earlier failed check does not remain after a
            // later check passes.
            LastValidationError = "";

            // Monday to Friday are checked in order, and the first day that fails stops the check,
            // so only one message is reported.
            if (!IsTimeRangeValid(Translation.GetTranslatedMessage("DORBEFEN_GANTTChartMonday"), udo.U_MondayStart, udo.U_MondayEnd))
            {
                return false;
            }
            if (!IsTimeRangeValid(Translation.GetTranslatedMessage("DORBEFEN_GANTTChartTuesday"), udo.U_TuesdayStart, udo.U_TuesdayEnd))
            {
                return false;
            }
            if (!IsTimeRangeValid(Translation.GetTranslatedMessage("DORBEFEN_GANTTChartWednesday"), udo.U_WednesdayStart, udo.U_WednesdayEnd))
            {
                return false;
            }
            if (!IsTimeRangeValid(Translation.GetTranslatedMessage("DORBEFEN_GANTTChartThursday"), udo.U_ThursdayStart, udo.U_ThursdayEnd))
            {
                return false;
            }
            if (!IsTimeRangeValid(Translation.GetTranslatedMessage("DORBEFEN_GANTTChartFriday"), udo.U_FridayStart, udo.U_FridayEnd))
            {
                return false;
            }
            return true;
        }

        private string GetTimeRepresentation(DateTime date)
        {
            // Neither part is zero-padded, so 8:05 is shown as "8:5".
            return string.Format("{0}:{1}", date.Hour, date.Minute);
        }

        private bool IsTimeRangeValid(string day, DateTime start, DateTime end)
        {
            // Only the minute is checked here; seconds are not looked at.
            if (!IsTimeValid(start))
            {
                LastValidationError = Translation.GetTranslatedMessage("DORBEFEN_StartTimeIsNotDividedBy30Error", day, GetTimeRepresentation(start));
                return false;
            }
            if (!IsTimeValid(end))
            {
                LastValidationError = Translation.GetTranslatedMessage("DORBEFEN_EndTimeIsNotDividedBy30Error", day, GetTimeRepresentation(end));
                return false;
            }
            // Within the same hour the end minute must be later; 9:30–9:00 and 9:00–9:00 both
            // fail.
            if (start.Hour == end.Hour && start.Minute >= end.Minute)
            {
                LastValidationError = Translation.GetTranslatedMessage("DORBEFEN_EndTimeMustBeGreaterThanStartTimeError", day);
                return false;
            }
            // An end hour of 0 is never compared with the start hour, so 22:00–00:00 passes, while
            // 17:00–16:30 fails because 17 is greater than 16.
            if (end.Hour != 0 && start.Hour > end.Hour)
            {
                LastValidationError = Translation.GetTranslatedMessage("DORBEFEN_EndTimeMustBeGreaterThanStartTimeError", day);
                return false;
            }
            return true;
        }

        private bool IsTimeValid(DateTime time)
        {
            // Allows only whole or half hours; for example, 8:15 is rejected.
            if (time.Minute == 0 || time.Minute == 30)
            {
                return true;
            }
            return false;
        }
    }
}
