/*
 * Drives the resource calendar form: it reacts to item, choose-from-list, combo, validate, resize,
 * matrix-load and data-selection events for forms of type DORBEFEN_RscCalendar only. Most handlers
 * follow one pattern: create an empty IResourceCalendar, fill it from the form with LoadFromForm,
 * change it, and write it back with LoadToForm. Holiday copying is a two-step round trip: the "CH"
 * combo choice opens the shared DataSelector form, and the chosen holiday code comes back through
 * OnDataSelectionAfter, which then disposes the selector state. Tab presses switch panes and the
 * matrix the form settings apply to.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Out;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Registers the item UIDs whose changes trigger a form refresh in OnValidateAfter, and
        /// prepares the resize and restore helpers used by OnFormResizeAfter.
        /// </summary>
        public ResourceCalendarEventHandler()
        {
            validatingControls = new List<string>();

            validatingControls.Add("CodeTbx");

            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");

            InitializeFormResizeInfo();

            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so resizing
            // depends on the add-on being started from its install folder.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory +
                "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Runs after the form has closed and re-enables menu "1283" on the form that raised
            // the event.
            itemEvent.CurrentForm.EnableMenu("1283", true);
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form sapfrm = itemEvent.CurrentForm;
            ChooseFromListEvent ev = itemEvent.CFL_Event;

            // Acts only on the resource choose-from-list, only when at least one row was picked,
            // and never in find mode. Only the first selected row's U_RscCode is used.
            if (ev != null && ev.SelectedObjects != null && ev.SelectedObjects.Rows.Count > 0 && sapfrm.Mode != BoFormMode.fm_FIND_MODE && ev.ChooseFromListUID == "CFL_ResourceCode")
            {
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                (udo as UIUDOBean).LoadFromForm(sapfrm);

                udo.U_ResourceCode = ev.SelectedObjects.GetValue("U_RscCode", 0);

                (udo as UIUDOBean).LoadToForm(sapfrm);

                // Find mode is already excluded above, so any mode other than add is set to
                // update, which marks the form as changed.
                if (sapfrm.Mode != BoFormMode.fm_ADD_MODE)
                {
                    sapfrm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The link button is handled here, before the default action, and the event is
                // always cancelled for it, even when no resource code is loaded and no form opens.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    Form sapfrm = itemEvent.CurrentForm;
                    IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                    (udo as UIUDOBean).LoadFromForm(sapfrm);
                    if (!String.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode);
                    }
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Every pressed item is passed on; SwitchFolder ignores UIDs that are not tabs.
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // ItemChanged prevents re-running the action when the same combo entry is reselected
            // without a change.
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                Form sapfrm = itemEvent.CurrentForm;
                ButtonCombo btncmb = (sapfrm.Items.Item("YouCanBtn").Specific as ButtonCombo);

                try // Calculate Holidays
                {
                    if (btncmb.Selected.Value.Trim() == "CH")
                    {
                        try
                        {
                            IResourceCalendar doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                            // DataSelectorForm is configured through static members before
                            // dispatch, so the selection result reaches OnDataSelectionAfter with
                            // this form's UID.
                            DataSelectorForm.FormUid = FormUID;
                            // Only the quoting differs between database types: non-SQL databases
                            // get double-quoted identifiers. The empty first column is given width
                            // 0 below, leaving HldCode as the only visible column.
                            DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                            DataSelectorForm.GridCaptions = new string[] { "", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                            DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                    else if (btncmb.Selected.Value.Trim() == "RE") // Remove expired
                    {
                        IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                        (udo as UIUDOBean).LoadFromForm(sapfrm);

                        // Rows are walked from last to first so that deleting row i does not shift
                        // the indexes of rows not yet visited.
                        for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            udo.WorkingHoursExceptions.SetCurrentLine(i);

                            DateTime date = udo.WorkingHoursExceptions.U_Date;
                            // Only rows dated strictly before the company date are removed; a row
                            // dated on the company date itself is kept.
                            if (date.Date < ConnectionHolder.GetCompanyDate())
                            {
                                udo.WorkingHoursExceptions.DelRowAtPos(i);
                            }
                        }

                        (udo as UIUDOBean).LoadToForm(sapfrm);
                    }
                    else if (btncmb.Selected.Value.Trim() == "CW") // Replicate To Working Day
                    {
                        DateTime tillDate;

                        try
                        {
                            // ValueEx holds the date as yyyyMMdd. Inserting at 6 first and then at
                            // 4 keeps the earlier index valid, so yyyyMMdd becomes yyyy-MM-dd,
                            // which DateTime.Parse accepts. An empty or short value makes Insert
                            // or Parse throw, which the catch reports as an invalid date.
                            tillDate = DateTime.Parse(sapfrm.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));

                            if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                                // This return, like the one in the catch, still runs the outer
                                // finally, so the combo caption is reset even when replication is
                                // refused.
                                return;
                            }
                        }
                        catch
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                            return;
                        }

                        try
                        {
                            IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                            (udo as UIUDOBean).LoadFromForm(sapfrm);

                            // The same loaded document is both passed to the constructor and given
                            // to Replicate, and it is written back to the form only if replication
                            // does not throw.
                            new WorkingDaysExceptionsReplicator(udo, tillDate).Replicate(udo);

                            (udo as UIUDOBean).LoadToForm(sapfrm);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            // A failure is both logged and shown on the status bar with the
                            // exception text.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Restores the combo's caption after every action, whether it succeeded,
                    // failed or returned early.
                    btncmb.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form sapfrm = itemEvent.CurrentForm;

            try
            {
                // The "Load" user data source counts matrix loads to suppress. For example, a
                // value of 2 cancels the next two loads (2 becomes 1, then 0), and the third load
                // runs normally.
                int toDo = Convert.ToInt32(sapfrm.DataSources.UserDataSources.Item("Load").Value);
                if (toDo > 0)
                {
                    this.SetBubbleEvent(false);
                    // A value that cannot be converted to an integer throws into the empty catch,
                    // so the load goes ahead unchanged.
                    sapfrm.DataSources.UserDataSources.Item("Load").Value = (toDo - 1).ToString();
                }
            }
            catch
            { }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form sapfrm = itemEvent.CurrentForm;

            // Only changes in the controls registered in the constructor trigger a full reload
            // from the form and a refresh of it.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);

                try
                {
                    // The form is frozen during the reload to avoid redrawing it at each step, and
                    // the finally unfreezes it even when the refresh fails.
                    sapfrm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(sapfrm, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(sapfrm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    sapfrm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While the restore helper reports DisableEventAfterResize, all resize handling is
            // skipped, including the helper's own OnFormResize.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            Form sapfrm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(sapfrm, ref itemEvent);

            // Layout is recalculated only for visible forms.
            if (sapfrm.Visible)
                formresizer.Resize(ref sapfrm);
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Reacts only while a data selection is pending and the target form is a resource
            // calendar, since other forms also receive this callback.
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
            {
                Form sapfrm = ConnectionHolder.Application.Forms.Item(FormUid);

                try
                {
                    sapfrm.Freeze(true);

                    // Only the first entry of the sorted selection is used, and only if it has at
                    // least one column value; its "HldCode" value must be a string, or the cast
                    // throws into the catch below.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                        (udo as UIUDOBean).LoadFromForm(sapfrm);

                        CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);

                        (udo as UIUDOBean).LoadToForm(sapfrm);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    sapfrm.Freeze(false);
                    // The selector's static state is cleared in every case, so a later selection
                    // starts fresh.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to events from the resource calendar form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
        }

        #region Private

        /// <summary>
        /// Reads every period of the given holiday code from HLD1 and adds one Holidays line per
        /// calendar day with the period's remarks. An empty code, a null document or a code with no
        /// periods adds nothing. Any failure, including a rejected line, is rethrown with a
        /// wrapping message and the original exception as inner exception.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;
            if (udo == null)
                return;

            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields(new string[] { "StrDate", "EndDate", "Rmrks" });
                qm.SetSimpleWhereFields(new string[] { "HldCode" });

                // The recordset is disposed by the using block, including on the early return and
                // when an exception is thrown.
                using (CylaLia.Core.DI.Database.CTRecordset rec = qm.ExecuteSimpleParameters("", holidayCode))
                {
                    int recordCount = rec.RecordCount;

                    if (recordCount == 0)
                        return;

                    // Holidays is positioned on its last existing line before any Add calls.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    for (int i = 0; i < recordCount; i++)
                    {
                        DateTime firstDate = rec.Fields.Item("StrDate").Value;
                        DateTime secondDate = rec.Fields.Item("EndDate").Value;
                        string remarks = rec.Fields.Item("Rmrks").Value;

                        // A one-day period adds a single line; the else branch handles periods
                        // spanning several days.
                        if (firstDate == secondDate)
                        {
                            udo.Holidays.U_Date = firstDate;
                            udo.Holidays.U_Remarks = remarks;

                            // Add must return 1; any other result stops the copy with an
                            // exception, and lines already added stay in the document.
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(String.Format("{0} holiday could not be added.", firstDate));
                            }
                        }
                        else
                        {
                            List<DateTime> dates = new List<DateTime>();

                            // The range includes both ends, so a period whose end date is three
                            // days after its start adds four lines. If the end date comes before
                            // the start date, the loop adds no lines for that period.
                            for (DateTime day = firstDate; day <= secondDate; day = day.AddDays(1))
                            {
                                dates.Add(day);
                            }

                            foreach (DateTime date in dates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remarks;

                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(String.Format("{0} holiday could not be added.", date));
                                }

                            }
                        }

                        // Advances to the next period; recordCount bounds the loop, so the cursor
                        // is read exactly once per record.
                        rec.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Maps each tab to its pane and matrix: WrkHrsTab goes to pane 1 with WrkHrsMtx, WrkHExTab
        /// to pane 2 with WrkHExMtx, and HolidsTab to pane 3 with HolidsMtx. The form settings then
        /// apply to the matrix on the visible pane.
        /// </summary>
        private void SwitchFolder(CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form sapfrm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    // Freezing around the three changes shows the pane switch as a single redraw.
                    // If a step throws, the form is not unfrozen here; the error is only logged.
                    sapfrm.Freeze(true);
                    sapfrm.Settings.Enabled = true;
                    sapfrm.Settings.MatrixUID = "WrkHrsMtx";
                    sapfrm.PaneLevel = 1;
                    sapfrm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    sapfrm.Freeze(true);
                    sapfrm.Settings.Enabled = true;
                    sapfrm.Settings.MatrixUID = "WrkHExMtx";
                    sapfrm.PaneLevel = 2;
                    sapfrm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    sapfrm.Freeze(true);
                    sapfrm.Settings.Enabled = true;
                    sapfrm.Settings.MatrixUID = "HolidsMtx";
                    sapfrm.PaneLevel = 3;
                    sapfrm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        #endregion
    }
}
