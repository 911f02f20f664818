/*
 * Validates and synchronises the resource calendar standard hours form. Before an update, the form
 * is read into a calendar and its Monday to Friday start and end times are checked. A failure
 * cancels the update with the message kept in LastValidationError. TemporaryForm and TemporaryUdo
 * carry the form and calendar from the before-update handler to the after-update handler, which
 * reports the outcome to the calendar and reloads the form. After a record loads, the form is
 * refreshed from a new calendar.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.StandardHours;
using CylaLia.ProcessForce.Application;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarStandardHours
{
    [EnableEvent("DORBEFEN_RscCalStdHrs")]
    internal partial class ResourceCalendarStandardHoursDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarStandardHoursDataEventHandler()
        {
            // Starts empty so that no message is present before the first validation.
            LastValidationError = "";
        }

        /// <summary>
        /// On success the form stays frozen from here until OnFormDataUpdateAfter. The
        /// validation-failure and exception paths unfreeze it themselves.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", PFConstants.UDO.ObjectTypes.ResourceCalendarStandardHours) as IResourceCalendarStandardHours;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);

                if (!Validate(TemporaryUdo))
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, LastValidationError);
                    return;
                }
                ((API.Core.UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception exception)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exception.Message);
            }
        }
        /// <summary>
        /// ActionSuccess tells the calendar whether the save went through, and the form is then
        /// reloaded from it. The finally block ends the freeze started before the update and
        /// releases the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            IResourceCalendarStandardHours cal = UdoFactoryClass.CreateDocument("", PFConstants.UDO.ObjectTypes.ResourceCalendarStandardHours) as IResourceCalendarStandardHours;
            try
            {
                _form.Freeze(true);
                (cal as API.Core.UIUDOBean).LoadFromForm(_form);
                (cal as API.Core.UIUDOBean).LoadToFormAfterLoad(_form);
                // A form in view mode stays in view mode, and any other mode becomes OK mode after
                // the refresh.
                if (_form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    _form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                _form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalStdHrs";
        }
        /// <summary>
        /// Checks Monday through Friday in order and stops at the first invalid range. Saturday and
        /// Sunday are not checked here.
        /// </summary>
        bool Validate(IResourceCalendarStandardHours udo)
        {
            LastValidationError = "";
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

        /// <summary>
        /// Hour and minute are not zero-padded, so 9:00 appears as "9:0" and 13:30 as "13:30" in
        /// the error message.
        /// </summary>
        string GetTimeRepresentation(DateTime date)
        {
            return string.Format("{0}:{1}", date.Hour, date.Minute);
        }
        /// <summary>
        /// Both times must fall on a full or half hour, and then the end must come after the start.
        /// With equal hours the minutes decide, so 9:30 to 9:00 fails and 9:00 to 9:30 passes. With
        /// different hours, a later start hour fails unless the end hour is 0, so 22:00 to 00:00
        /// passes while 10:00 to 9:30 fails.
        /// </summary>
        bool IsTimeRangeValid(string day, DateTime start, DateTime end)
        {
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
            if (start.Hour == end.Hour && start.Minute >= end.Minute)
            {
                LastValidationError = Translation.GetTranslatedMessage("DORBEFEN_EndTimeMustBeGreaterThanStartTimeError", day);
                return false;
            }
            if (end.Hour != 0 && start.Hour > end.Hour)
            {
                LastValidationError = Translation.GetTranslatedMessage("DORBEFEN_EndTimeMustBeGreaterThanStartTimeError", day);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only minutes 0 and 30 pass and seconds are ignored, so 8:15 is rejected.
        /// </summary>
        bool IsTimeValid(DateTime time)
        {
            if (time.Minute == 0 || time.Minute == 30)
                return true;
            return false;
        }
    }
}
