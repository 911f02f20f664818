/*
 * Handles UI events for the calendar template form: switching tabs, the actions of the "YouCanBtn"
 * combo button, matrix load suppression, and refreshes after validation. Each action that changes
 * data follows the same path: build an empty calendar template object, fill it from the form with
 * LoadFromForm, change it, then write it back with LoadToForm. Copying holidays takes two events.
 * The combo handler opens a data selector over the holiday codes, and OnDataSelectionAfter later
 * receives the chosen code, expands its date ranges into the template's Holidays lines through
 * CopyHolidays, and disposes the selector.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.StaticQueries.Validation;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using TForms = CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    /// <summary>
    /// The attribute and HandleEvent both name the same form type, so the handlers below run only
    /// for calendar template forms.
    /// </summary>
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public CalendarTemplateEventHandler() : base()
        {
            // Only changes to these four items (the code text box and the three matrices) cause
            // OnValidateAfter to reload the form.
            validatingControls = new System.Collections.Generic.List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Every item press is passed on, and SwitchFolder ignores items that are not one of
            // the three tab folders.
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged filters out selections that leave the combo on the same value.
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                var btn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                try
                {
                    // The selected value is trimmed before comparing, so padded combo values still
                    // match "CH", "RE" or "CW"; any other value does nothing except reset the
                    // caption in the finally block.
                    if (btn.Selected.Value.Trim() == "CH") // Copying Holidays
                    {
                        try
                        {
                            ICalendarTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.CalendarTemplate);
                            // These static settings configure the shared selector form before it
                            // loads; the chosen row comes back later through OnDataSelectionAfter,
                            // not as a result of this call.
                            DataSelectorForm.FormUid = FormUID;
                            // The query builds the same two columns with plain identifiers on
                            // MSSQL and with quoted identifiers on any other database type; the
                            // leading empty column gets an empty caption and width 0 below, so
                            // only HldCode is visible.
                            DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL
                                ? "SELECT '' AS Empty, HldCode FROM OHLD"
                                : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_SelectHolidays");
                            DataSelectorForm.GridCaptions = new string[] { string.Empty, Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_HolidayCode") };
                            DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            TForms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                    else if (btn.Selected.Value.Trim() == "RE") // Removing Expired Exceptions
                    {
                        ICalendarTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.CalendarTemplate);
                        (udo as UIUDOBean).LoadFromForm(form);
                        // The loop runs from the last line down so that deleting a row never
                        // shifts the index of a row not yet visited.
                        for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            udo.WorkingHoursExceptions.SetCurrentLine(i);
                            var date = udo.WorkingHoursExceptions.U_Date;
                            // Only the date part is compared, so an exception dated on the company
                            // date itself is kept and only earlier ones are removed.
                            if (date.Date < ConnectionHolder.GetCompanyDate())
                                udo.WorkingHoursExceptions.DelRowAtPos(i);
                        }
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                    else if (btn.Selected.Value.Trim() == "CW") // Copying To Working Days
                    {
                        DateTime tillDate;
                        try
                        {
                            // ValueEx is expected as eight digits in yyyyMMdd order; a value in
                            // any other shape either throws inside Parse or yields a wrong date.
                            var tillDateValues = form.DataSources.UserDataSources.Item("TillDate").ValueEx;
                            // The dash at index 6 is inserted first so that index 4 still points
                            // into the original digits, turning yyyyMMdd into yyyy-MM-dd;
                            // inserting at 4 first would put the second dash in the wrong place.
                            tillDate = DateTime.Parse(tillDateValues.Insert(6, "-").Insert(4, "-"));
                            // An unparsable value never reaches this check because Parse throws;
                            // the check rejects the two extreme dates, and both failure paths show
                            // the same message and leave the form unchanged.
                            if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                            {
                                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_ReplicationInvalidDateError");
                                return;
                            }
                        }
                        catch
                        {
                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_ReplicationInvalidDateError");
                            return;
                        }
                        try
                        {
                            ICalendarTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.CalendarTemplate);
                            (udo as UIUDOBean).LoadFromForm(form);

                            // The template loaded from the form and the parsed end date go to the
                            // replicator, and its changes reach the form only through the
                            // LoadToForm call that follows.
                            new WorkingDaysExceptionsReplicator(udo, tillDate).Replicate(udo);

                            (udo as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_WorkingDaysExceptionsReplicationError", ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This outer catch handles failures in the RE branch and in reading the
                    // button, which have no handler of their own.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The caption is restored in finally so the button shows its fixed label again
                    // whatever option ran or failed.
                    btn.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton");
                }
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // The "Load" user data source acts as a countdown: each matrix load while it is
                // above zero is cancelled and uses up one unit. For example, a value of 2 blocks
                // the next two loads and then lets loads through.
                int val = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (val > 0)
                {
                    SetBubbleEvent(false);
                    // The decremented value is written back as text because user data source
                    // values are strings.
                    form.DataSources.UserDataSources.Item("Load").Value = (val - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Both checks are needed: unchanged items and items outside validatingControls are
            // ignored.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ICalendarTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.CalendarTemplate) as ICalendarTemplate;
                try
                {
                    // The round trip through the template object rewrites the form from the
                    // object's own state, and freezing hides the redraw; finally unfreezes even if
                    // loading fails.
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // The selector callback can arrive for any form, so it is handled only when a selector
            // session is active and the target form is a calendar template form.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_CalTemplate")
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);

                try
                {
                    form.Freeze(true);
                    // data is keyed by row and sorted, so data.Keys[0] is the row with the lowest
                    // key; only that row's HldCode is copied even when several rows were selected.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        ICalendarTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.CalendarTemplate);
                        (udo as UIUDOBean).LoadFromForm(form);
                        CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Disposing both selector objects in finally ends the selector session, so a
                    // later callback fails the FormUid check above.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CalTemplate";
        }

        /// <summary>
        /// Appends one Holidays line per calendar day for every HLD1 row of the given holiday code,
        /// reading start date, end date and remarks. A null or empty code, a null template, or a
        /// code with no rows leaves the template untouched. Any failure, including a line that Add
        /// does not accept, is rethrown wrapped in one message, so lines added before the failure
        /// stay in the template.
        /// </summary>
        private void CopyHolidays(string holidayCode, ICalendarTemplate udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;

            if (udo == null)
                return;

            try
            {
                var queryManager = new CylaLia.Core.DI.Database.QueryManager();
                queryManager.SimpleTableName = "HLD1";
                queryManager.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                queryManager.SetSimpleWhereFields("HldCode");

                using (var recordsetCTRS = queryManager.ExecuteSimpleParameters(string.Empty, holidayCode))
                {
                    int recordCount = recordsetCTRS.RecordCount;
                    if (recordCount == 0)
                        return;

                    // Positioning on the last existing line before adding is done so the copied
                    // holidays follow the lines already in the matrix.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    for (int i = 0; i < recordCount; i++)
                    {
                        DateTime strDate = recordsetCTRS.Fields.Item("StrDate").Value;
                        DateTime endDate = recordsetCTRS.Fields.Item("EndDate").Value;
                        string remarks = recordsetCTRS.Fields.Item("Rmrks").Value;

                        // A one-day holiday adds a single line; Add must return 1, otherwise the
                        // copy stops with an exception.
                        if (strDate == endDate)
                        {
                            udo.Holidays.U_Date = strDate;
                            udo.Holidays.U_Remarks = remarks;
                            if (udo.Holidays.Add() != 1)
                                throw new Exception($"{strDate} holiday could not be added.");
                        }
                        else
                        {
                            var holidays = new List<DateTime>();
                            // The range is inclusive at both ends: a row whose end date is three
                            // days after its start date adds four lines, each with the row's
                            // remarks. A row whose end date is before its start date adds nothing.
                            for (DateTime holiday = strDate; holiday <= endDate; holiday = holiday.AddDays(1))
                                holidays.Add(holiday);

                            foreach (var holiday in holidays)
                            {
                                udo.Holidays.U_Date = holiday;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception($"{holiday} holiday could not be added.");
                            }
                        }

                        // MoveNext is called once per counted record, so the loop reads exactly
                        // RecordCount rows.
                        recordsetCTRS.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"An unexpected error occurred while the list of holidays was copying: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Each tab sets the matrix that form settings apply to and shows pane level 1, 2 or 3; any
        /// other item is ignored. The form is frozen around the change so the switch is drawn once.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHrsMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHExMtx";
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "HolidsMtx";
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged instead of rethrown, so a failed tab switch does not break the
                // item-pressed event.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

    }
}
