/*
 * Reacts to presses on the employee calendar view form by taking an employee id and a start date
 * from the form's user data sources and passing both to EmployeeCalendarLayoutManager, which
 * colors the calendar. The Today, previous, next and Go items each read EmpId and stop with a
 * translated status bar message when it is not above zero. Today uses the company date, the
 * previous and next images move StartDate by seven days and store it back, and Go uses the Date
 * field. The two images show a pressed picture on the click-before event and get their normal
 * picture back after the press.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Calendars;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendarView
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_EmpCalView; HandleEvent below applies the
    /// same filter at run time.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalView")]
    internal class EmployeeCalendarViewEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The form is frozen before recoloring, and the finally block unfreezes it on every path.
        /// That includes the early returns for a missing id or date, because a return inside try
        /// still runs finally. Any other exception from a branch is registered and shown on the
        /// status bar.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "TodayBtn")
                {
                    currentForm.Freeze(true);

                    // Text that is not a whole number makes Convert.ToInt32 throw, which the outer
                    // catch handles. Only a parsed value of zero or less reaches the check below.
                    int empId = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }

                    // Today takes its date from the company connection instead of the local clock,
                    // and StartDate is left unchanged here.
                    new EmployeeCalendarLayoutManager(currentForm, empId).ColorCalendar(ConnectionHolder.GetCompanyDate(""));
                }
                else if (itemEvent.ItemUID == "PrevImg")
                {
                    (currentForm.Items.Item("PrevImg").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");

                    // The picture set just above puts back the unpressed image that OnClickBefore
                    // swapped in.
                    currentForm.Freeze(true);

                    int empId = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }

                    DateTime startDate = new DateTime();
                    try
                    {
                        // StartDate is kept as yyyyMMdd text. AddDays rolls over month and year
                        // ends, so stepping back seven days from the third of a month lands in the
                        // previous month. The new value is written back so the next press steps
                        // from this week.
                        startDate = DateTime.ParseExact(currentForm.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        startDate = startDate.AddDays(-7);
                        currentForm.DataSources.UserDataSources.Item("StartDate").ValueEx = startDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        // A missing or malformed StartDate ends up here and no recolor happens.
                        // StartDate keeps its old value because the write comes only after a
                        // successful parse.
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    new EmployeeCalendarLayoutManager(currentForm, empId).ColorCalendar(startDate);
                }
                else if (itemEvent.ItemUID == "NextImg")
                {
                    (currentForm.Items.Item("NextImg").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");

                    currentForm.Freeze(true);


                    int empId = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }

                    DateTime startDate = new DateTime();
                    try
                    {
                        startDate = DateTime.ParseExact(currentForm.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        // This mirrors the previous-week branch but moves forward seven days.
                        // Repeated presses build on the stored value, so three presses move the
                        // calendar twenty-one days on.
                        startDate = startDate.AddDays(7);
                        currentForm.DataSources.UserDataSources.Item("StartDate").ValueEx = startDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    new EmployeeCalendarLayoutManager(currentForm, empId).ColorCalendar(startDate);
                }
                else if (itemEvent.ItemUID == "GoBtn")
                {
                    currentForm.Freeze(true);

                    int empId = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("EmpId").ValueEx);
                    if (empId <= 0)
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_EmployeeIdIsNotDefinedError"));
                        return;
                    }

                    DateTime startDate = new DateTime();
                    try
                    {
                        // Go uses the Date field exactly as entered and does not write it into
                        // StartDate in this method.
                        startDate = DateTime.ParseExact(currentForm.DataSources.UserDataSources.Item("Date").ValueEx, "yyyyMMdd", null);
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_DateIsNotDefinedError"));
                        return;
                    }

                    new EmployeeCalendarLayoutManager(currentForm, empId).ColorCalendar(startDate);
                }
            }
            catch (Exception ex)
            {
                // The true argument and the exception are passed to the shared error handler
                // before the message is shown to the user.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        /// <summary>
        /// Only the two navigation images are handled here. The pressed picture stays until
        /// OnItemPressedAfter restores the normal one.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "PrevImg" || itemEvent.ItemUID == "NextImg")
            {
                Form oform = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "PrevImg")
                        (oform.Items.Item("PrevImg").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev_pressed.bmp");
                    else
                        (oform.Items.Item("NextImg").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next_pressed.bmp");
                }
                catch (Exception ex)
                {
                    // A failure to load the picture is only reported and does not cancel the
                    // click.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendarView_SetPictureException", ex.Message);
                }
                finally
                {
                    oform.Freeze(false);
                }
            }
        }
        /// <summary>
        /// This returns true only for the employee calendar view form type, the same one named in
        /// the EnableEvent attribute, so other forms' item events are ignored.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalView";
        }
    }
}
