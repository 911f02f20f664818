/*
 * Handles presses on a resource calendar form by reading the resource code and a date from the
 * form's user data sources, choosing the week to show, and passing form and resource to a
 * ResourceCalendarLayoutManager that colors the calendar from that date. The previous and next
 * pictures switch to a pressed bitmap before the click and back to the normal bitmap after the
 * press. While the calendar is redrawn the form stays frozen, and a finally block unfreezes it, so
 * early returns on bad input still release the freeze. Events are handled only for forms of the
 * matching type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Calendars;
using SAPbouiCOM;
using System;
using System.IO;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarView
{
    [EnableEvent("DORBEFEN_RscCalView")]
    internal class ResourceCalendarViewEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public ResourceCalendarViewEventHandler() : base() { }
        #endregion

        /// <summary>
        /// Dispatches on the pressed item's UID across four branches; any other item does nothing
        /// except the unfreeze in finally. Exceptions not caught in a branch reach the outer catch.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "TodayBtn")
                {
                    // Freezing before the redraw keeps the form from repainting partway through
                    // the coloring.
                    form.Freeze(true);
                    string ResourceCode = form.DataSources.UserDataSources.Item("Resource").ValueEx;

                    if (string.IsNullOrEmpty(ResourceCode))
                    {
                        // With no resource chosen the method shows an error and returns without
                        // redrawing; finally still unfreezes the form.
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    ResourceCalendarLayoutManager cm = new ResourceCalendarLayoutManager(form, ResourceCode);
                    // The Today button always starts the calendar from the company date, ignoring
                    // the stored start date.
                    cm.ColorCalendar(ConnectionHolder.GetCompanyDate(""));
                }
                else if (itemEvent.ItemUID == "PrevImg")
                {
                    (form.Items.Item("PrevImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");

                    // The normal bitmap was already restored above, so the picture resets even
                    // when this press ends in an error below.
                    form.Freeze(true);
                    string ResourceCode = form.DataSources.UserDataSources.Item("Resource").ValueEx;

                    if (string.IsNullOrEmpty(ResourceCode))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    // The default value is never used for drawing, because both failure paths
                    // return before reaching the layout manager.
                    DateTime currentWeekStartDate = new DateTime();
                    try
                    {
                        // StartDate is kept as text in yyyyMMdd form, so it must be parsed before
                        // any arithmetic can be done on it.
                        currentWeekStartDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        // Going back seven days moves exactly one week; AddDays handles month and
                        // year boundaries.
                        currentWeekStartDate = currentWeekStartDate.AddDays(-7);
                        // Writing the shifted date back means the next press moves on from the
                        // week now shown instead of the old one.
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = currentWeekStartDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        // Empty or malformed text lands here; StartDate is left unchanged because
                        // the write-back comes after the parse.
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    ResourceCalendarLayoutManager cm = new ResourceCalendarLayoutManager(form, ResourceCode);
                    cm.ColorCalendar(currentWeekStartDate);
                }
                else if (itemEvent.ItemUID == "NextImg")
                {
                    (form.Items.Item("NextImg").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");

                    form.Freeze(true);
                    string ResourceCode = form.DataSources.UserDataSources.Item("Resource").ValueEx;

                    if (string.IsNullOrEmpty(ResourceCode))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    DateTime currentWeekStartDate = new DateTime();
                    try
                    {
                        currentWeekStartDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("StartDate").ValueEx, "yyyyMMdd", null);
                        // Adds seven days, so each press of the next picture moves the view
                        // forward one week.
                        currentWeekStartDate = currentWeekStartDate.AddDays(7);
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = currentWeekStartDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    ResourceCalendarLayoutManager cm = new ResourceCalendarLayoutManager(form, ResourceCode);
                    cm.ColorCalendar(currentWeekStartDate);
                }
                else if (itemEvent.ItemUID == "GoBtn")
                {
                    // Go reads the separate Date field, not StartDate, and does not write it back
                    // here before coloring.
                    form.Freeze(true);
                    string ResourceCode = form.DataSources.UserDataSources.Item("Resource").ValueEx;

                    if (string.IsNullOrEmpty(ResourceCode))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    DateTime StartDate = new DateTime();
                    try
                    {
                        StartDate = DateTime.ParseExact(form.DataSources.UserDataSources.Item("Date").ValueEx, "yyyyMMdd", null);
                    }
                    catch
                    {
                        // A parse failure on Date returns before the layout manager is created, so
                        // the calendar keeps its current view.
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_DateIsNotDefinedError"));
                        return;
                    }

                    ResourceCalendarLayoutManager cm = new ResourceCalendarLayoutManager(form, ResourceCode);
                    cm.ColorCalendar(StartDate);
                }
            }
            catch (Exception ex)
            {
                // The error is registered first and then shown on the status bar.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Runs on every path, including early returns and items that never froze the form.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Shows the pressed bitmap before the click is processed; OnItemPressedAfter puts the
        /// normal bitmap back.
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
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_LocationAvailability_SetCalendarDataException", new object[] { ex.Message });
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose type is DORBEFEN_RscCalView are passed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalView";
        }
    }
}
