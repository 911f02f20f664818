/*
 * Handles item events on the resource calendar view form. Pressing the today, previous, next or go
 * control reads the selected resource from the form's user data sources and works out a start
 * date. It then passes both to ResourceCalendarLayoutManager, which recolors the calendar.
 * Previous and next move a stored StartDate by seven days and write it back, so repeated presses
 * walk through the calendar week by week. Clicking an arrow swaps in a pressed image, and the
 * pressed-after handler restores the normal one. HandleEvent limits all of this to forms of the
 * resource calendar view type.
 */
using System;
using System.IO;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Calendars;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendarView
{
    [EnableEvent("DORBEFEN_RscCalView")]
    internal class ResourceCalendarViewEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Dispatches on ItemUID. Each branch freezes the form before redrawing, and the shared
        /// finally block unfreezes it, including after the early returns for a missing resource or
        /// date. Any other exception is registered with ExceptionHandler and shown on the status
        /// bar instead of being rethrown.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "TodayBtn")
                {
                    oForm.Freeze(true);
                    #region TodayBtn
                    var dsResource = oForm.DataSources.UserDataSources.Item("Resource").ValueEx;
                    // An empty resource stops the branch with a translated error before any layout
                    // work. The return still passes through finally, so the form does not stay
                    // frozen.
                    if (string.IsNullOrEmpty(dsResource))
                    {
                        StatusBarTools.DisplayErrorMessage(
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }
                    
                    // Starts from the company date rather than the stored StartDate. This branch
                    // itself does not write StartDate back.
                    var startDate = ConnectionHolder.GetCompanyDate();
                    var oLayoutManager = new ResourceCalendarLayoutManager(oForm, dsResource);
                    oLayoutManager.ColorCalendar(startDate);
                    #endregion
                }
                else if (itemEvent.ItemUID == "PrevImg")
                {
                    (oForm.Items.Item("PrevImg").Specific as SAPbouiCOM.PictureBox).Picture =
                        System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_prev.bmp");
                    // The arrow picture has just been reset to its normal image, undoing the
                    // pressed image set in OnClickBefore.
                    oForm.Freeze(true);
                    #region PrevImg
                    var dsResource = oForm.DataSources.UserDataSources.Item("Resource").ValueEx;
                    if (string.IsNullOrEmpty(dsResource))
                    {
                        StatusBarTools.DisplayErrorMessage(
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    var startDate = new DateTime();
                    try
                    {
                        // StartDate must hold an eight-digit yyyyMMdd value. If it is empty or
                        // malformed, ParseExact throws, and the catch shows the start-date error
                        // and returns without recoloring.
                        startDate = DateTime.ParseExact(oForm.DataSources.UserDataSources.Item("StartDate").ValueEx,
                            "yyyyMMdd", null);
                        // Steps back one week. A stored value for the 11th of a month becomes the
                        // 4th, and DateTime carries the change across month and year boundaries.
                        startDate = startDate.AddDays(-7);
                        // Writes the shifted date back so the next press continues from it rather
                        // than from the original value.
                        oForm.DataSources.UserDataSources.Item("StartDate").ValueEx = startDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ResourceCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    var oLayoutManager = new ResourceCalendarLayoutManager(oForm, dsResource);
                    oLayoutManager.ColorCalendar(startDate);
                    #endregion
                }
                else if (itemEvent.ItemUID == "NextImg")
                {
                    (oForm.Items.Item("NextImg").Specific as SAPbouiCOM.PictureBox).Picture =
                        System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Images/rsc_cal_next.bmp");
                    oForm.Freeze(true);
                    #region NextImg
                    var dsResource = oForm.DataSources.UserDataSources.Item("Resource").ValueEx;
                    if (string.IsNullOrEmpty(dsResource))
                    {
                        StatusBarTools.DisplayErrorMessage(
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    var startDate = new DateTime();
                    try
                    {
                        // Same parsing rule and error handling as the previous branch, but this
                        // one moves forward.
                        startDate = DateTime.ParseExact(oForm.DataSources.UserDataSources.Item("StartDate").ValueEx,
                            "yyyyMMdd", null);
                        // Steps forward one week. For example, the 28th of a 30-day month becomes
                        // the 5th of the next month.
                        startDate = startDate.AddDays(7);
                        oForm.DataSources.UserDataSources.Item("StartDate").ValueEx = startDate.ToString("yyyyMMdd");
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage(
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ResourceCalendarView_StartDateIsNotDefinedError"));
                        return;
                    }

                    var oLayoutManager = new ResourceCalendarLayoutManager(oForm, dsResource);
                    oLayoutManager.ColorCalendar(startDate);
                    #endregion
                }
                else if (itemEvent.ItemUID == "GoBtn")
                {
                    oForm.Freeze(true);
                    #region GoBtn
                    var dsResource = oForm.DataSources.UserDataSources.Item("Resource").ValueEx;
                    if (string.IsNullOrEmpty(dsResource))
                    {
                        StatusBarTools.DisplayErrorMessage(
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ResourceCalendarView_ResourceIsNotDefinedError"));
                        return;
                    }

                    var startDate = new DateTime();
                    try
                    {
                        // Reads the separate Date field instead of StartDate and uses it
                        // unchanged. This branch does not copy it into StartDate.
                        startDate = DateTime.ParseExact(oForm.DataSources.UserDataSources.Item("Date").ValueEx,
                            "yyyyMMdd", null);
                    }
                    catch
                    {
                        // Uses its own error key so the user can tell a missing go-to date from a
                        // missing start date.
                        StatusBarTools.DisplayErrorMessage(
                            Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ResourceCalendarView_DateIsNotDefinedError"));
                        return;
                    }

                    var oLayoutManager = new ResourceCalendarLayoutManager(oForm, dsResource);
                    oLayoutManager.ColorCalendar(startDate);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // Guards the unfreeze because oForm may be null when CurrentForm yields no form.
                // In that case the failure has already been caught and reported above.
                if (oForm != null)
                    oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs before the click is processed and only acts on the two arrow controls; clicks on
        /// any other item pass through untouched.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "PrevImg" || itemEvent.ItemUID == "NextImg")
            {
                var oForm = itemEvent.CurrentForm;
                #region PrevImg
                try
                {
                    if (itemEvent.ItemUID == "PrevImg")
                        (oForm.Items.Item("PrevImg").Specific as SAPbouiCOM.PictureBox).Picture =
                            System.IO.Path.Combine(Environment.CurrentDirectory,
                                "UI/Images/rsc_cal_prev_pressed.bmp");
                    else
                        (oForm.Items.Item("NextImg").Specific as SAPbouiCOM.PictureBox).Picture =
                            System.IO.Path.Combine(Environment.CurrentDirectory,
                                "UI/Images/rsc_cal_next_pressed.bmp");
                }
                catch (Exception ex)
                {
                    // A failure to set the pressed image is only shown on the status bar, using a
                    // message key with the exception text as its argument. Unlike the
                    // pressed-after handler, it is not registered with ExceptionHandler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_LocationAvailability_SetCalendarDataException",
                        new object[] {ex.Message});
                }
                finally
                {
                    oForm.Freeze(false);
                }

                #endregion
            }
        }

        public override bool HandleEvent( ref PItemEvent itemEvent)
        {
            // Returns true only for the resource calendar view form type, so item events from
            // other forms are not handled by this class.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalView";
        }
    }
}
