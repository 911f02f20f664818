/*
 * Handles presses on the resource calendar view form and redraws the calendar for the chosen
 * resource. The Today button, the previous and next arrow pictures and the Go button each read the
 * resource from the form's "Resource" user data source and pick a start date. They then hand the
 * form, resource and date to a ResourceCalendarLayoutManager, whose ColorCalendar call draws the
 * calendar. The arrows move the stored "StartDate" by a week and write it back, so repeated
 * presses add up, while Go reads the separate "Date" field. A before-click handler shows a pressed
 * image on an arrow, and the after-press handler puts the normal image back.
 */
using CylaLia.ProcessForce.Tools.Calendars;
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarView
{
    [EnableEvent("DORBEFEN_RscCalView")]
    class ResourceCalendarViewEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarViewEventHandler()
        {
        }

        /// <summary>
        /// Chooses a branch by ItemUID. Every early return inside a branch still passes through the
        /// finally below, so the form is always unfrozen, and any other exception is both
        /// registered and shown on the status bar.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "TodayBtn")
                {
                    // Freezing holds back repainting while the calendar is recolored; it is
                    // released in the finally.
                    form.Freeze(true);
                    string res = form.DataSources.UserDataSources.Item("Resource").ValueEx;
                    // An empty resource stops the redraw, because the layout manager is built per
                    // resource.
                    if (string.IsNullOrEmpty(res))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    var mgr = new ResourceCalendarLayoutManager(form, res);

                    // Today ignores the stored StartDate and starts the calendar at the company
                    // date.
                    mgr.ColorCalendar(ConnectionHolder.GetCompanyDate(""));
                }
                else if (itemEvent.ItemUID == "PrevImg")
                {
                    (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                    // By this point the arrow has its normal image again, replacing the pressed
                    // one set in OnClickBefore.
                    form.Freeze(true);
                    string res = form.DataSources.UserDataSources.Item("Resource").ValueEx;
                    if (string.IsNullOrEmpty(res))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    DateTime start = new DateTime();
                    try
                    {
                        // The stored value must be exactly in yyyyMMdd form; AddDays(-7) handles
                        // month and year borders, so the first day of a month moves to a day of
                        // the previous month.
                        start = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        start = start.AddDays(-7);
                        // Writing the shifted date back makes the next press step on from this
                        // week rather than the old one.
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = start.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        // A StartDate that is empty or malformed lands here. StartDate stays
                        // unchanged because the write-back comes after the parse.
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    var mgr = new ResourceCalendarLayoutManager(form, res);

                    mgr.ColorCalendar(start);
                }
                else if (itemEvent.ItemUID == "NextImg")
                {
                    (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");
                    form.Freeze(true);
                    string res = form.DataSources.UserDataSources.Item("Resource").ValueEx;
                    if (string.IsNullOrEmpty(res))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    DateTime start = new DateTime();
                    try
                    {
                        start = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        // Mirrors the previous arrow: seven days forward, saved back to StartDate.
                        start = start.AddDays(7);
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = start.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    var mgr = new ResourceCalendarLayoutManager(form, res);

                    mgr.ColorCalendar(start);
                }
                else if (itemEvent.ItemUID == "GoBtn")
                {
                    form.Freeze(true);
                    string res = form.DataSources.UserDataSources.Item("Resource").ValueEx;
                    if (string.IsNullOrEmpty(res))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    DateTime start = new DateTime();
                    try
                    {
                        // Go jumps to the date typed in "Date" and leaves StartDate untouched
                        // here.
                        start = DateTime.ParseExact(form.DataSources.UserDataSources.Item("Date").ValueEx, "yyyyMMdd", null);
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_DateIsNotDefinedError"));
                        return;
                    }

                    var mgr = new ResourceCalendarLayoutManager(form, res);

                    mgr.ColorCalendar(start);
                }
            }
            catch (Exception ex)
            {
                // The error is passed to the central handler before it is shown, so it is recorded
                // as well as displayed.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs before the click is processed and only for the two arrow pictures; the swapped
        /// image gives visual feedback until the after-press handler restores it.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "PrevImg" || itemEvent.ItemUID == "NextImg")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "PrevImg")
                    {
                        (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev_pressed.bmp");
                    }
                    else
                    {
                        (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next_pressed.bmp");
                    }
                }
                catch (Exception ex)
                {
                    // A failure to load the pressed image is only reported on the status bar and
                    // is not rethrown.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_LocationAvailability_SetCalendarDataException", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Limits this handler to events from forms whose type string exactly matches the one named
        /// in the attribute above; the comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalView";
        }
    }
}
