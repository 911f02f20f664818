/*
 * Handles UI events for the calendar template form, whose form type is "DORBEFEN_CalTemplate": tab
 * switching, the actions of a button combo, refreshing after validation, and holiday selections
 * coming back from a data selector form. Most data changes use the same round trip: a new calendar
 * template object is created through the factory, filled from the form with LoadFromForm, changed,
 * and written back with LoadToForm. Choosing "CH" in the combo opens the data selector with a
 * holiday-code query. The chosen row arrives later in OnDataSelectionAfter, which copies that
 * holiday's date ranges into the Holidays lines. Failures are mostly registered with
 * ExceptionHandler and shown on the status bar instead of being rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateEventHandler : ApplicationItemEvent
    {
        public CalendarTemplateEventHandler(): base()
        {
            // OnValidateAfter refreshes the form only when the validated item's UID is in this
            // list: the code text box and the three matrices.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
            
        }
        
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Every item press goes to SwitchFolder, which ignores any UID that is not one of the
            // three tab items.
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a real change of selection on the "YouCanBtn" combo is handled. The trimmed
            // selected value decides the action: "CH", "RE" or "CW".
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo bc = (form.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo);
                try
                {
                    if (bc.Selected.Value.Trim() == "CH")
                    {
                        try
                        {
                            ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_CalendarTemplate);
                            // The DataSelector form is configured through static properties, so
                            // each of them must be set before LoadForm is called below.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                            // The query text depends on the database type: the MSSQL form uses
                            // bare identifiers and the other form double-quotes them. The first
                            // column is an empty placeholder that gets width 0 below, so only the
                            // holiday code is visible.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_SelectHolidays");
                            // Captions and widths line up by index with the two columns of the
                            // query.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { "", Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_HolidayCode") };
                            UI.Forms.Custom.DataSelector.DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.RegisterError(e.Message, true, e);
                        }
                    }
                    else if (bc.Selected.Value.Trim() == "RE")
                    {
                        // "RE" removes the working-hours exception lines that are dated before the
                        // company date.
                        ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_CalendarTemplate);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // Rows are visited from last to first so that deleting row i does not
                        // shift the indexes of rows still to be checked. For example, with three
                        // rows, deleting row 2 leaves rows 0 and 1 where they were.
                        for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            udo.WorkingHoursExceptions.SetCurrentLine(i);
                            DateTime dt;
                            dt = udo.WorkingHoursExceptions.U_Date;
                            // Only the date part of the line is compared, so a line dated on the
                            // company date itself is kept.
                            if (dt.Date < ConnectionHolder.GetCompanyDate())
                            {
                                udo.WorkingHoursExceptions.DelRowAtPos(i);
                            }
                        }
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    else if (bc.Selected.Value.Trim() == "CW")
                    {
                        DateTime untilDate;
                        try
                        {
                            // TillDate is read as an eight-character yyyyMMdd string and becomes
                            // yyyy-MM-dd. The dash at position 6 is inserted before the one at 4
                            // so that the second insert does not shift the first position.
                            untilDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                            // A parse result of DateTime.MinValue or DateTime.MaxValue gets the
                            // same error and stop as a string that cannot be parsed.
                            if (untilDate == DateTime.MinValue || untilDate == DateTime.MaxValue)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_ReplicationInvalidDateError");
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
                            ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_CalendarTemplate);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            // The working-day exceptions are replicated up to untilDate on the
                            // loaded object, and the result is then written back to the form.
                            new WorkingDaysExceptionsReplicator(udo, untilDate).Replicate(udo);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.RegisterError(e.Message, true, e);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_WorkingDaysExceptionsReplicationError", e.Message);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // The combo caption is reset to its translated default after every handled
                    // selection, whether the action succeeded, failed or returned early.
                    bc.Caption = Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton");
                }
            }
        }

        /// <summary>
        /// The "Load" user data source works as a countdown. While it is positive, the matrix load
        /// is cancelled and the counter is reduced by one; for example, "2" blocks the next two
        /// loads and then lets them through. A missing or non-numeric value is swallowed, and the
        /// load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                int RecordCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (RecordCount > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (RecordCount - 1).ToString();
                }
            }
            catch 
            { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The form data is loaded into a fresh object and straight back out, so the form shows
            // the values as the object holds them. Freezing keeps the form from redrawing during
            // the round trip, and the finally block unfreezes it even if the refresh fails.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                ICalendarTemplate udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_CalendarTemplate) as ICalendarTemplate);
                try
                {
                    form.Freeze(true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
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

        /// <summary>
        /// Receives the rows chosen in the data selector. It acts only when the selector holder has
        /// a form UID set and the target form is a calendar template.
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
                        // Before indexing, it checks that at least one row was returned and that
                        // the row has values. Only the first selected row's HldCode is used.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_CalendarTemplate);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        // Both selector objects are disposed even when copying fails, so the next
                        // selection starts from a fresh selector.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the calendar template form type are routed to this handler.
            var ret = itemEvent.FormTypeEx == "DORBEFEN_CalTemplate";
            return ret;
        }

        /// <summary>
        /// Reads the HLD1 rows for one holiday code and appends one Holidays line for each day in
        /// each row's start-to-end range, carrying that row's remarks. An empty code, a null object
        /// or a code with no rows adds nothing.
        /// </summary>
        void CopyHolidays(string holidayCode, ICalendarTemplate udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
            {
                return;
            }
            if (udo == null)
            {
                return;
            }
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qm.SetSimpleWhereFields("HldCode");        
                using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, holidayCode))
                {
                    int count = rs.RecordCount;
                    if (count == 0)
                    {
                        return;
                    }
                    // The current line is set to the last Holidays line before adding. Any Add
                    // result other than 1 is treated as a failure and stops the copy.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < count; i++)
                    {
                        DateTime dateFrom = rs.Fields.Item("StrDate").Value;
                        DateTime dateTo = rs.Fields.Item("EndDate").Value;
                        string remarks = rs.Fields.Item("Rmrks").Value;
                        // A range whose start equals its end adds a single line. Any other range
                        // adds one line per day, with both ends included; for example, a start and
                        // end three days apart adds four lines. If the end is before the start, no
                        // lines are added for that row.
                        if (dateFrom == dateTo)
                        {
                            udo.Holidays.U_Date = dateFrom;
                            udo.Holidays.U_Remarks = remarks;
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(string.Format("{0} holiday could not be added.", dateFrom));
                            }
                        }
                        else
                        {
                            List<DateTime> addingDates = new List<DateTime>();
                            for (DateTime dt = dateFrom; dt <= dateTo; dt = dt.AddDays(1))
                            {
                                addingDates.Add(dt);
                            }
                            foreach (DateTime dt in addingDates)
                            {
                                udo.Holidays.U_Date = dt;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(string.Format("{0} holiday could not be added.", dt));
                                }
                            }
                        }
                        // Moves to the next holiday range. The outer loop runs exactly RecordCount
                        // times.
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is wrapped in an exception with the original as inner exception.
                // OnDataSelectionAfter catches it and registers the error.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}",
                    exc.Message), exc);
            }
        }

        /// <summary>
        /// Each tab item shows its pane (1 for working hours, 2 for working-hour exceptions, 3 for
        /// holidays) and points the form settings at that tab's matrix. Redrawing is frozen while
        /// the pane and settings change.
        /// </summary>
        void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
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
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
    }
}
