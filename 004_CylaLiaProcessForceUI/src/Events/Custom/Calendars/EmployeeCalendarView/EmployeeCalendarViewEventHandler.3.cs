/*
 * Handles item events for the employee calendar view form, recoloring the calendar through
 * EmployeeCalendarLayoutManager for the employee id held in the form's "EmpId" user data source.
 * "TodayBtn" shows the company's current date, "GoBtn" shows the date typed into "Date", and the
 * previous/next pictures move "StartDate" by one week. Dates are kept in user data sources as
 * yyyyMMdd strings. The picture boxes swap to a pressed image in OnClickBefore and back to the
 * normal image in OnItemPressedAfter.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.Calendars;
using System;
using System.IO;
using CylaLia.ProcessForce.Forms.Calendar;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendarView
{
    [EnableEvent("DORBEFEN_EmpCalView")]
    class EmployeeCalendarViewEventHandler : ApplicationItemEvent
    {

        public EmployeeCalendarViewEventHandler()
            : base()
        { }

        /// <summary>
        /// Every branch freezes the form before working on it; the single outer finally unfreezes
        /// it, so early returns on validation errors still leave the form usable.
        /// </summary>
        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {

            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "TodayBtn")
                {

                    form.Freeze(true);

                    // A non-numeric id makes Convert.ToInt32 throw, which the outer catch logs and
                    // shows; a numeric id of zero or less gets the translated error instead and
                    // stops before any recoloring.
                    int EmpID = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (EmpID <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }

                    // Recolors around the company date from ConnectionHolder, not the machine
                    // clock.
                    new EmployeeCalendarLayoutManager(form, EmpID).ColorCalendar(ConnectionHolder.GetCompanyDate());

                }
                else if (itemEvent.ItemUID == "PrevImg")
                {
                    (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/rsc_cal_prev.bmp");

                    // The normal previous image has just been put back, undoing the pressed image
                    // set in OnClickBefore, before the form is frozen.
                    form.Freeze(true);
                    int EmpID = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (EmpID <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }

                    DateTime startdate = new DateTime();

                    try
                    {
                        // The stored start is parsed, moved back exactly seven days and written
                        // back, so repeated presses keep stepping; for example day 10 becomes day
                        // 3, and day 3 becomes the matching day of the prior month since AddDays
                        // carries across months.
                        startdate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        startdate = startdate.AddDays(-7);

                        // Written back before recoloring, so the data source and the drawn week
                        // agree; if parsing fails this line is never reached and StartDate keeps
                        // its old value.
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = startdate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        // The bare catch covers an empty or badly formatted StartDate and a step
                        // past the DateTime range, reporting them all as an undefined start date.
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }
                    new EmployeeCalendarLayoutManager(form, EmpID).ColorCalendar(startdate);
                }
                else if (itemEvent.ItemUID == "NextImg")
                {
                    (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/rsc_cal_next.bmp");

                    form.Freeze(true);

                    int EmpID = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (EmpID <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }

                    DateTime startdate = new DateTime();

                    try
                    {
                        startdate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        // Same as the previous branch but seven days forward.
                        startdate = startdate.AddDays(7);

                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = startdate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }
                    new EmployeeCalendarLayoutManager(form, EmpID).ColorCalendar(startdate);
                }
                else if (itemEvent.ItemUID == "GoBtn")
                {
                    form.Freeze(true);

                    int EmpID = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (EmpID <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }
                    DateTime date = new DateTime();
                    try
                    {
                        // The typed date is only used for recoloring; unlike the week buttons,
                        // StartDate is not updated here.
                        date = DateTime.ParseExact(form.DataSources.UserDataSources.Item("Date").ValueEx, "yyyyMMdd", null);
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_DateIsNotDefinedError"));
                        return;
                    }

                    new EmployeeCalendarLayoutManager(form, EmpID).ColorCalendar(date);
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including a bad employee id, is registered with the exception
                // and then shown on the status bar.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

            return;
        }
        /// <summary>
        /// Before the click lands, the pressed image is shown on whichever arrow was hit;
        /// OnItemPressedAfter restores the normal image.
        /// </summary>
        public override void OnClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "PrevImg" || itemEvent.ItemUID == "NextImg")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "PrevImg")
                        (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/rsc_cal_prev_pressed.bmp");
                    else
                        (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/rsc_cal_next_pressed.bmp");
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendarView_SetPictureException", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose form type is "DORBEFEN_EmpCalView" are accepted by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalView";
        }

    }
}
