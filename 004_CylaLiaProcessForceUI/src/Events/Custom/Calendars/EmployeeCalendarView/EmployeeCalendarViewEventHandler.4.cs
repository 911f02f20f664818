/*
 * Handles item events on the employee calendar view form. Pressing the today, previous, next or go
 * control reads the employee id from the form's user data sources and works out a date. That date
 * and the form go to an EmployeeCalendarLayoutManager, which colors the calendar. Previous and
 * next shift the stored StartDate by seven days and write it back, so repeated presses step week
 * by week. A before-click handler shows pressed arrow images, and the after-press handler puts the
 * normal images back.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Calendars;
using System;
using System.IO;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendarView
{
    /// <summary>
    /// HandleEvent below compares the form type against this same string.
    /// </summary>
    [EnableEvent(FormUID: "DORBEFEN_EmpCalView")]
    internal class EmployeeCalendarViewEventHandler : ApplicationItemEvent
    {
        public EmployeeCalendarViewEventHandler() : base() { }

        /// <summary>
        /// Branches on ItemUID; any other item does nothing except run the finally block that
        /// unfreezes the form.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "TodayBtn")
                {
                    // The form is frozen before validation, but the early returns still pass
                    // through the finally block, so the form never stays frozen.
                    form.Freeze(true);
                    // ValueEx is text, so an empty or non-numeric value makes Convert.ToInt32
                    // throw; the outer catch then logs it and shows its message.
                    var empId = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    // A zero or negative id is treated as no employee chosen, and the calendar is
                    // left as it is.
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;

                    }

                    var calendarLayoutManager = new EmployeeCalendarLayoutManager(form, empId);
                    // Today uses the company date from ConnectionHolder rather than the machine
                    // clock, and it leaves the StartDate data source unchanged.
                    calendarLayoutManager.ColorCalendar(ConnectionHolder.GetCompanyDate());

                }
                else if (itemEvent.ItemUID == "PrevImg")
                {
                    (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                    // The normal arrow image was set just above, replacing the pressed image that
                    // OnClickBefore showed.
                    form.Freeze(true);
                    var empId = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;

                    }

                    var startDate = DateTime.MinValue;
                    try
                    {
                        // The stored StartDate must be exactly eight digits in yyyyMMdd form;
                        // AddDays(-7) then gives the same weekday one week earlier and handles
                        // month and year rollover.
                        startDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        startDate = startDate.AddDays(-7);
                        // Writing the shifted date back makes the next press start from this week
                        // rather than from the original start.
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = startDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        // The bare catch covers a missing or malformed StartDate and also a failed
                        // write-back; in either case the calendar is not recolored.
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    var calendarLayoutManager = new EmployeeCalendarLayoutManager(form, empId);
                    calendarLayoutManager.ColorCalendar(startDate);


                }

                else if (itemEvent.ItemUID == "NextImg")
                {
                    (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");
                    form.Freeze(true);
                    var empId = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;

                    }

                    DateTime startDate = DateTime.MinValue;
                    try
                    {
                        startDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        // Same as the previous-week path, but seven days later.
                        startDate = startDate.AddDays(7);
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = startDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));

                        return;

                    }

                    var calendarLayoutManager = new EmployeeCalendarLayoutManager(form, empId);
                    calendarLayoutManager.ColorCalendar(startDate);


                }


                else if (itemEvent.ItemUID == "GoBtn")
                {
                    form.Freeze(true);
                    var empId = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;

                    }

                    var calendarDate = DateTime.MinValue;
                    try
                    {

                        // Go reads the separate Date source and leaves StartDate unchanged, so a
                        // later previous or next press still steps from the last stored start.
                        calendarDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("Date").ValueEx, "yyyyMMdd", null);
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_DateIsNotDefinedError"));
                        return;

                    }
                    var calendarLayoutManager = new EmployeeCalendarLayoutManager(form, empId);
                    calendarLayoutManager.ColorCalendar(calendarDate);


                }



            }
            catch (Exception e)
            {
                // The error is registered with ExceptionHandler before the raw exception message
                // is shown on the status bar.
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage(e.Message);

            }
            finally
            {
                // Runs on every path, including the early returns inside the branches.
                form.Freeze(false);
            }
        }



        /// <summary>
        /// Fires before the click on the two arrow images only and shows their pressed bitmaps;
        /// OnItemPressedAfter restores the normal ones.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {


            if (itemEvent.ItemUID == "PrevImg" || itemEvent.ItemUID == "NextImg")
            {
                var form = itemEvent.CurrentForm;
                try {
                    if (itemEvent.ItemUID == "PrevImg")
                    {
                        (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev_pressed.bmp");
                    }

                    else
                    {
                        (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next_pressed.bmp");
                    }
                }
                catch (Exception e)
                {
                    // Uses the two-argument overload with a message key and the exception text,
                    // unlike the single translated string used elsewhere.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendarView_SetPictureException",e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }


            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalView";
        }
    }
}
