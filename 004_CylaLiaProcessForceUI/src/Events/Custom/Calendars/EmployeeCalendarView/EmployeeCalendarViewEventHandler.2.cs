/*
 * Responds to button and picture presses on the employee calendar view form by recoloring its
 * calendar for the employee id held in the form's EmpId user data source. Today colors from the
 * company date; the previous and next arrows move the StartDate data source by seven days, write
 * it back and color from the new date; Go colors from the Date data source. OnClickBefore shows a
 * pressed bitmap on an arrow, and OnItemPressedAfter puts the normal bitmap back. HandleEvent
 * limits the handler to forms whose type is DORBEFEN_EmpCalView.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendarView
{
    [EnableEvent("DORBEFEN_EmpCalView")]
    class EmployeeCalendarViewEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Branches on ItemUID. Every handled branch freezes the form, checks EmpId, builds an
        /// EmployeeCalendarLayoutManager for that employee and calls ColorCalendar with the
        /// branch's date. Other item ids do nothing except run the finally block.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "TodayBtn")
                    {
                        // The finally block below unfreezes the form on every path, including the
                        // early returns after a validation message.
                        form.Freeze(true);
                        // A non-numeric EmpId makes Convert.ToInt32 throw, and the outer catch
                        // shows that error. Zero or a negative id gets the translated message
                        // instead.
                        var empId = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                        if (empId <= 0)
                        {
                            StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                            return;
                        }
                        var emplCalLyManager = new EmployeeCalendarLayoutManager(form, empId);
                        // This branch colors from the company date and leaves StartDate unchanged,
                        // so a later arrow press steps from the previous StartDate, not from
                        // today.
                        emplCalLyManager.ColorCalendar(ConnectionHolder.GetCompanyDate(""));
                    }
                    else if (itemEvent.ItemUID == "PrevImg")
                    {
                        (form.Items.Item("PrevImg").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                        // The arrow's normal bitmap has already been restored above, replacing the
                        // pressed image that OnClickBefore set, before the form is frozen.
                        form.Freeze(true);
                        var empId = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                        if (empId <= 0)
                        {
                            StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                            return;
                        }
                        DateTime currentDate;
                        try
                        {
                            // StartDate is held as a yyyyMMdd string. AddDays(-7) handles month
                            // and year rollover, so the 3rd of a month steps back into the
                            // previous month. The result is written back so the next press
                            // continues from the new date.
                            currentDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                            currentDate = currentDate.AddDays(-7);
                            form.DataSources.UserDataSources.Item("StartDate").ValueEx = currentDate.ToString("yyyyMMdd");
                        }
                        catch
                        {
                            // An empty or malformed StartDate fails ParseExact. The branch then
                            // stops without coloring the calendar.
                            StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));
                            return;
                        }
                        var emplCalLyManager = new EmployeeCalendarLayoutManager(form, empId);
                        emplCalLyManager.ColorCalendar(currentDate);
                    }
                    else if (itemEvent.ItemUID == "NextImg")
                    {
                        (form.Items.Item("NextImg").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");
                        form.Freeze(true);
                        var empId = Convert.ToInt32(form.DataSources.UserDataSources.Item("EmpId").ValueEx);
                        if (empId <= 0)
                        {
                            StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                            return;
                        }
                        DateTime currentDate;
                        try
                        {
                            currentDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                            // Mirrors the previous-week branch, moving forward seven days and
                            // storing the result in StartDate.
                            currentDate = currentDate.AddDays(7);
                            form.DataSources.UserDataSources.Item("StartDate").ValueEx = currentDate.ToString("yyyyMMdd");
                        }
                        catch
                        {
                            StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));
                            return;
                        }
                        var emplCalLyManager = new EmployeeCalendarLayoutManager(form, empId);
                        emplCalLyManager.ColorCalendar(currentDate);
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
                        DateTime startDate;
                        try
                        {
                            // Go reads the separate Date data source and does not update
                            // StartDate, so the arrows keep stepping from their own last value.
                            startDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("Date").ValueEx, "yyyyMMdd", null);
                        }
                        catch
                        {
                            StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_DateIsNotDefinedError"));
                            return;
                        }
                        var emplCalLyManager = new EmployeeCalendarLayoutManager(form, empId);
                        emplCalLyManager.ColorCalendar(startDate);
                    }
                }
                catch (Exception e)
                {
                    // Errors from validation, parsing or the layout manager are logged and shown
                    // here. They are not rethrown, so the event finishes normally.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage(e.Message);
                }
                finally
                {
                    // This also runs for item ids that no branch handles, unfreezing a form that
                    // this method did not freeze.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            { throw; }
        }
        /// <summary>
        /// Reacts only to the two arrow pictures and swaps in their pressed bitmaps. The image
        /// paths are built from Environment.CurrentDirectory, so they depend on the process's
        /// working directory.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                if (itemEvent.ItemUID == "PrevImg" || itemEvent.ItemUID == "NextImg")
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        if (itemEvent.ItemUID == "PrevImg") (form.Items.Item("PrevImg").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev_pressed.bmp");
                        else (form.Items.Item("NextImg").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next_pressed.bmp");
                    }
                    catch (Exception exc)
                    {
                        // A failure to load the image is reported on the status bar and does not
                        // stop the click.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendarView_SetPictureException", exc.Message);
                    }
                    finally
                    {
                        // Unfreezes the form even though this method never froze it.
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            { throw; }
        }
        /// <summary>
        /// Only events from forms of this form type are passed on to the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalView";
        }
    }
}
