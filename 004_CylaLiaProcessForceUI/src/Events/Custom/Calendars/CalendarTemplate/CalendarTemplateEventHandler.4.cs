/*
 * Handles item events for the calendar template form; HandleEvent limits it to the
 * "DORBEFEN_CalTemplate" form type. Clicking a tab switches the pane and the matrix bound to form
 * settings. The "YouCanBtn" combo offers three actions: picking holidays through the DataSelector
 * form, removing past working-hour exceptions, and replicating working-day exceptions up to a
 * date. Most changes follow one pattern: create a blank ICalendarTemplate, LoadFromForm, change
 * the object, then LoadToForm. Validating a listed control runs the same round trip without a
 * change to refresh the form, and the data-selection callback copies the chosen holiday's days
 * from HLD1 into the Holidays lines.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateEventHandler : ApplicationItemEvent
    {
        #region constructors
        public CalendarTemplateEventHandler()
        {
            // These item IDs are the only ones whose validation triggers the form refresh in
            // OnValidateAfter.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
        }
        #endregion

        #region virtual methods

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The action runs only when the selection actually changed.
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                var currentForm = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo btn = currentForm.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo;

                try
                {
                    // The selected value is trimmed before it is matched against the codes. An
                    // unmatched code falls to default and does nothing apart from the caption
                    // reset.
                    switch (btn.Selected.Value.Trim())
                    {
                        case "CH":
                            try
                            {
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate);
                                // The selector is configured through static members before
                                // LoadForm. FormUid lets OnDataSelectionAfter find this form once
                                // a row has been chosen.
                                DataSelectorForm.FormUid = FormUID;
                                // The SQL Server branch uses unquoted identifiers; the other
                                // branch quotes them with double quotes. Both return an empty
                                // first column and the holiday code.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == Core.Connection.DatabaseType.SqlServer
                                    ? "SELECT '' AS Empty, HldCode FROM OHLD"
                                    : @"SELECT '' AS ""Empty"", ""HldCode"" FROM OHLD";
                                DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[] { "", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_HolidayCode") };
                                // A width of 0 hides the empty first column, so only the holiday
                                // code column is visible.
                                DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            break;
                        case "RE":
                            ICalendarTemplate calendarTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate);
                            (calendarTemplate as UIUDOBean).LoadFromForm(currentForm);

                            // The loop runs backwards so that a deletion never shifts rows not yet
                            // visited. With 3 rows, i goes 2, 1, 0; deleting row 1 moves only row
                            // 2, which was already checked.
                            for (int i = calendarTemplate.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                calendarTemplate.WorkingHoursExceptions.SetCurrentLine(i);
                                // Only the date part is compared. A row dated on the company date
                                // itself is kept; only earlier rows are deleted.
                                if (calendarTemplate.WorkingHoursExceptions.U_Date.Date < ConnectionHolder.GetCompanyDate())
                                {
                                    calendarTemplate.WorkingHoursExceptions.DelRowAtPos(i);
                                }
                            }

                            (calendarTemplate as UIUDOBean).LoadToForm(currentForm);

                            break;
                        case "CW":
                            DateTime date;
                            try
                            {
                                // The stored eight-digit value, such as YYYYMMDD, becomes
                                // YYYY-MM-DD before parsing. The insert at 6 comes first so that
                                // position 4 still points between year and month. A value that is
                                // too short, or that cannot be parsed, is caught below.
                                date = DateTime.Parse(currentForm.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                // The minimum and maximum DateTime values are also rejected as
                                // invalid.
                                if (date == DateTime.MinValue || date == DateTime.MaxValue)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_ReplicationInvalidDateError");
                                    // This return is inside the outer try, so the finally block
                                    // still resets the button caption.
                                    return;
                                }
                            }
                            catch
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_ReplicationInvalidDateError");
                                return;
                            }

                            try
                            {
                                ICalendarTemplate calendarTemplate2 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate);
                                (calendarTemplate2 as UIUDOBean).LoadFromForm(currentForm);

                                // The replicator receives the template and the parsed end date;
                                // Replicate then changes the same template object, which is
                                // written back to the form.
                                WorkingDaysExceptionsReplicator workingDaysExceptionsReplicator = new WorkingDaysExceptionsReplicator(calendarTemplate2, date);
                                workingDaysExceptionsReplicator.Replicate(calendarTemplate2);

                                (calendarTemplate2 as UIUDOBean).LoadToForm(currentForm);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_WorkingDaysExceptionsReplicationError", ex.Message);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The caption is restored after every action, including early returns and
                    // errors, so the combo shows its label again instead of the last choice.
                    btn.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton");
                }
            }
        }



        /// <summary>
        /// The "Load" user data source works as a countdown. While it is positive, each matrix load
        /// is cancelled and the counter is reduced by one; for example, a value of 2 suppresses the
        /// next two loads. If the value cannot be converted, the error is swallowed and the load
        /// goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            try
            {
                int Load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                }
            }
            catch { }
        }


        /// <summary>
        /// Reading the form into a template and writing it straight back refreshes the form's
        /// dependent data after a change to a listed control.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged)
            {
                if (validatingControls.Contains(itemEvent.ItemUID))
                {
                    var calendarTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate) as ICalendarTemplate;
                    try
                    {
                        oForm.Freeze(true);
                        (calendarTemplate as UIUDOBean).LoadFromForm(oForm);
                        (calendarTemplate as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form from staying frozen when the
                        // refresh throws.
                        oForm.Freeze(false);
                    }
                }
            }

        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        /// <summary>
        /// The callback runs only while a selection is pending (DataSelectorHolder.FormUid is set)
        /// and only for a form of the calendar template type.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_CalTemplate")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        form.Freeze(true);
                        // Only the first entry of the sorted list is used, and only when it holds
                        // fields. Its "HldCode" value selects which holiday to copy.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            ICalendarTemplate calendarTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate);
                            (calendarTemplate as UIUDOBean).LoadFromForm(form);

                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], calendarTemplate);

                            (calendarTemplate as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Both selector holders are disposed after each handled selection, even a
                        // failed or empty one, so the next selection starts clean.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }

            }
        }
        /// <summary>
        /// Events are accepted only from forms of the calendar template type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retVal = itemEvent.FormTypeEx == "DORBEFEN_CalTemplate";
            return retVal;
        }

        #endregion

        /// <summary>
        /// Appends one Holidays line per day of the given holiday, taken from table HLD1. An empty
        /// code, a null template or an empty query result leaves the template unchanged. Any
        /// failure is rethrown with a wrapping message, and OnDataSelectionAfter records it.
        /// </summary>
        private void CopyHolidays(string holidayCode, ICalendarTemplate udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;

            if (udo == null)
                return;

            try
            {
                QueryManager query = new QueryManager();
                query.SimpleTableName = "HLD1";
                query.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                query.SetSimpleWhereFields("HldCode");
                using (CTRecordset rs = query.ExecuteSimpleParameters("", holidayCode))
                {
                    int resultsCount = rs.RecordCount;
                    if (resultsCount == 0)
                        return;
                    // The last line of the Holidays collection becomes current before any fields
                    // are set, so the values go into that line before each Add.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < resultsCount; i++)
                    {
                        DateTime dateFrom = rs.Fields.Item("StrDate").Value;
                        DateTime dateTo = rs.Fields.Item("EndDate").Value;
                        string remarks = rs.Fields.Item("Rmrks").Value;

                        // Equal start and end dates produce exactly one line.
                        if (dateFrom == dateTo)
                        {
                            // one-day holiday:
                            udo.Holidays.U_Date = dateFrom;
                            udo.Holidays.U_Remarks = remarks;

                            // Add is expected to return 1; any other value stops the copy with an
                            // exception naming the date.
                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.", dateFrom));
                        }
                        else
                        {
                            // multi-day holiday:
                            List<DateTime> dates = new List<DateTime>();
                            // The range is inclusive of both ends. A holiday whose end date is two
                            // days after its start yields three lines, each with the same remarks.
                            for (DateTime dt = dateFrom; dt <= dateTo; dt = dt.AddDays(1))
                            {
                                dates.Add(dt);
                            }

                            foreach (DateTime d in dates)
                            {
                                udo.Holidays.U_Date = d;
                                udo.Holidays.U_Remarks = remarks;

                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", d));
                            }
                        }
                        // The recordset moves forward only after all lines for the current record
                        // have been added.
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Each tab ID maps to one pane level (1, 2 or 3) and to the matrix that form settings
        /// apply to. Any other item ID leaves the form unchanged.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var currentForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    currentForm.Freeze(true);
                    currentForm.Settings.Enabled = true;
                    currentForm.Settings.MatrixUID = "WrkHrsMtx";
                    currentForm.PaneLevel = 1;
                    currentForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    currentForm.Freeze(true);
                    currentForm.Settings.Enabled = true;
                    currentForm.Settings.MatrixUID = "WrkHExMtx";
                    currentForm.PaneLevel = 2;
                    currentForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    currentForm.Freeze(true);
                    currentForm.Settings.Enabled = true;
                    currentForm.Settings.MatrixUID = "HolidsMtx";
                    currentForm.PaneLevel = 3;
                    currentForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

    }
}
