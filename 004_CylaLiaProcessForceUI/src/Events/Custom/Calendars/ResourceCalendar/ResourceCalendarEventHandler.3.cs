/*
 * Event handler for the "DORBEFEN_RscCalendar" form. Most handlers follow the same steps: build an
 * empty IResourceCalendar from UdoFactoryClass, fill it with LoadFromForm, change it, then write
 * it back with LoadToForm. The holiday copy runs in two steps: OnComboSelectAfter fills the static
 * DataSelectorForm properties and opens the selector, and the selector's result comes back through
 * OnDataSelectionAfter, which passes the first chosen code to CopyHolidays. The validatingControls
 * list set in the constructor controls which item changes make OnValidateAfter reload the form.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Collections.Generic;
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the validatingControls list that OnValidateAfter checks, then prepares the resize
        /// layout and the restore helper that OnFormResizeAfter uses.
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
            try
            {
                // The layout XML path is built from Environment.CurrentDirectory, so it resolves
                // against the process working directory at the time the handler is constructed.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Menu "1283" is re-enabled on the form after it closes.
                itemEvent.CurrentForm.EnableMenu("1283", true);
                return;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent cFLEvent = itemEvent.CFL_Event;
                // Acts only when the list "CFL_ResourceCode" returned at least one row and the
                // form is not in find mode; other lists and empty selections leave the form
                // unchanged.
                if (cFLEvent != null && cFLEvent.SelectedObjects != null && cFLEvent.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && cFLEvent.ChooseFromListUID == "CFL_ResourceCode")
                {
                    // The calendar is first loaded from the form, so the values the user has
                    // already entered are kept when it is written back.
                    IResourceCalendar calendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceCalendar);
                    (calendar as UIUDOBean).LoadFromForm(form);
                    // Only the first selected row (index 0) is used; its "U_RscCode" column
                    // becomes the calendar's resource code.
                    calendar.U_ResourceCode = cFLEvent.SelectedObjects.GetValue("U_RscCode", 0);
                    (calendar as UIUDOBean).LoadToForm(form);
                    // In add mode the mode stays as it is; any other mode except find is moved to
                    // update mode, so the change counts as an edit.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressing the "CodeLnk" link opens master data form "DORBEFEN_12" for the
                // calendar's resource table code when one is set. The press is always cancelled
                // with SetBubbleEvent(false), even when no form opens.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCalendar calendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceCalendar);
                    (calendar as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(calendar.DS_ResourceTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", calendar.DS_ResourceTableCode);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                // Errors here are logged rather than rethrown, so a failed link press does not
                // propagate to the caller.
                ExceptionHandler.RegisterError(exc.Message, logException: true, innerException: exc);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchFolder ignores any item that is not one of the three tab UIDs, so every
                // item press can pass through here.
                SwitchFolder(itemEvent);
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the user actually picked a new entry in the "YouCanBtn" button
                // combo; each trimmed value selects one action below.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;
                    ButtonCombo buttonCombo = (form.Items.Item("YouCanBtn").Specific as ButtonCombo);
                    try
                    {
                        if (buttonCombo.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                // This branch does not open the selector with the calendar data.
                                // It only sets the static DataSelectorForm properties and loads
                                // the form, and the chosen holiday code arrives later in
                                // OnDataSelectionAfter.
                                IResourceCalendar calendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceCalendar);
                                DataSelectorForm.FormUid = FormUID;
                                // HANA needs quoted identifiers, so the query text depends on
                                // ConnectionHolder.DbType. Both versions return an empty first
                                // column next to HldCode.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == DatabaseType.db_Hanadb ? "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD" : "SELECT '' AS Empty, HldCode FROM OHLD";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[] { string.Empty, Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                                // The first grid column has width 0 and an empty caption, so only
                                // the holiday code column is visible.
                                DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                                return;
                            }
                            catch (Exception exc)
                            {
                                ExceptionHandler.RegisterError(exc.Message, logException: true, innerException: exc);
                                return;
                            }
                            
                        }
                        else if (buttonCombo.Selected.Value.Trim() == "RE")
                        {
                            IResourceCalendar calendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceCalendar);
                            (calendar as UIUDOBean).LoadFromForm(form);
                            // Loops from the last row to the first, so deleting a row does not
                            // shift rows that have not been checked yet. Exceptions dated before
                            // the company date are removed, and the rest are kept.
                            for (int i = calendar.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                calendar.WorkingHoursExceptions.SetCurrentLine(i);
                                var date = calendar.WorkingHoursExceptions.U_Date;
                                if (date.Date < ConnectionHolder.GetCompanyDate())
                                    calendar.WorkingHoursExceptions.DelRowAtPos(i);
                            }
                            (calendar as UIUDOBean).LoadToForm(form);
                        }
                        else if (buttonCombo.Selected.Value.Trim() == "CW")
                        {
                            DateTime changeUntilDate;
                            try
                            {
                                // The "TillDate" value is expected as eight digits in yyyyMMdd
                                // form. Inserting at index 6 first keeps index 4 pointing at the
                                // original position, so yyyyMMdd becomes yyyy-MM-dd before
                                // parsing.
                                changeUntilDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                // If the value cannot be parsed or lands on DateTime.MinValue or
                                // MaxValue, the same status-bar error is shown and nothing is
                                // replicated.
                                if (changeUntilDate == DateTime.MinValue || changeUntilDate == DateTime.MaxValue)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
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
                                IResourceCalendar calendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceCalendar);
                                (calendar as UIUDOBean).LoadFromForm(form);
                                // The replicator gets the loaded calendar and the until-date. The
                                // calendar it changes is then written back to the form.
                                new WorkingDaysExceptionsReplicator(calendar, changeUntilDate).Replicate(calendar);
                                (calendar as UIUDOBean).LoadToForm(form);
                            }
                            catch (Exception replicationException)
                            {
                                // A replication failure is both logged and shown on the status bar
                                // together with its message, and the form is not updated.
                                ExceptionHandler.RegisterError(replicationException.Message, logException: true, innerException: replicationException);
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", new[] { replicationException.Message });
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, logException: true, innerException: exc);
                    }
                    finally
                    {
                        // The finally block always restores the combo's caption to the translated
                        // label, whether the action succeeded, returned early or failed.
                        buttonCombo.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown. While it is above zero,
                    // each matrix load is cancelled and the value drops by one, so a value of 2
                    // skips the next two loads and lets the third through.
                    var val = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (val > 0)
                    {
                        SetBubbleEvent(false);
                        // If "Load" is not numeric, Convert.ToInt32 throws, the exception is
                        // caught here, and the matrix load goes ahead normally.
                        form.DataSources.UserDataSources.Item("Load").Value = (val - 1).ToString();
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Only changed values in the controls listed in the constructor trigger a reload;
                // other items are ignored.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCalendar calendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceCalendar);
                    try
                    {
                        // The form is frozen while it is reloaded from and written back to the
                        // calendar. The finally block unfreezes it even when the reload fails.
                        form.Freeze(true);
                        (calendar as UIUDOBean).LoadFromForm(form, true);
                        (calendar as UIUDOBean).LoadToFormAfterLoad(form);
                    }
                    catch (Exception exc)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                        ExceptionHandler.RegisterError(exc.Message, logException: true, innerException: exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The helper can turn off this handler, for example while the helper is adjusting
                // the form itself. In that case the resize is skipped entirely.
                if (formRestoreAdjHelper.DisableEventAfterResize) return;
                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The layout from the XML file is applied only to a visible form; the restore
                // helper above still sees the event either way.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Responds only while DataSelectorHolder still has a form UID set and the target
                // form has the resource calendar type, so selections made for other forms are
                // ignored.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                    ConnectionHolder.Application.Forms.Item(FormUid).TypeEx ==
                    "DORBEFEN_RscCalendar")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        form.Freeze(true);

                        // Only the row under the first key of the sorted selection is used. An
                        // empty selection leaves the calendar unchanged, but the selector is still
                        // disposed.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IResourceCalendar calendar = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceCalendar);
                            (calendar as UIUDOBean).LoadFromForm(form);
                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], calendar);
                            (calendar as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, logException: true, innerException: exc);
                    }
                    finally
                    {
                        form.Freeze(false);

                        // Both selector objects are disposed in the finally block, so the next
                        // selector starts fresh even if the copy threw.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returning true only for this form type limits the handler to resource calendar
                // forms.
                return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds one holiday row to the calendar for each day in every range of the given holiday
        /// code. An empty code, a null calendar or a code with no rows returns without changing
        /// anything.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;
            if (udo == null)
                return;

            try
            {
                // Reads the start date, end date and remarks of every HLD1 row whose HldCode
                // matches.
                var queryManager = new QueryManager
                {
                    SimpleTableName = "HLD1"
                };

                queryManager.SetSimpleResultFields(new [] { "StrDate", "EndDate", "Rmrks" });
                queryManager.SetSimpleWhereFields(new [] { "HldCode" });

                using (var recordSet = queryManager.ExecuteSimpleParameters(string.Empty, (object) holidayCode))
                {
                    int recordCount = recordSet.RecordCount;

                    if (recordCount == 0)
                        return;

                    // Moves to the last holiday line before adding, so new rows are appended after
                    // the existing ones.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    for (int i = 0; i < recordCount; i++)
                    {
                        DateTime startDate = recordSet.Fields.Item("StrDate").Value;
                        DateTime endDate = recordSet.Fields.Item("EndDate").Value;
                        string remark = recordSet.Fields.Item("Rmrks").Value;

                        // A single-day range adds one row. Otherwise every day from start to end,
                        // both included, gets its own row with the same remark; for example, the
                        // 10th to the 12th gives three rows.
                        if (startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = remark;

                            // Add must return 1; any other result throws, which stops the copy.
                            // Rows added before that point stay in the in-memory calendar.
                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.", startDate));
                        }
                        else
                        {
                            var dates = new List<DateTime>();

                            for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
                                dates.Add(currentDate);

                            foreach (var date in dates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remark;

                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                            }
                        }
                        
                        // The record set is advanced by hand once per loop, so the loop visits
                        // exactly RecordCount rows.
                        recordSet.MoveNext();
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is wrapped in one exception that keeps the original as its inner
                // exception. The caller in OnDataSelectionAfter logs it.
                throw new Exception(string.Format(
                    "An unexpected error occurred while the list of holidays was copying: {0}", exc.Message), exc);
            }
        }

        /// <summary>
        /// Each tab item sets the form's pane level (1, 2 or 3) and the matrix that the form
        /// settings apply to. The form stays frozen while these change, so the pane switch is drawn
        /// only once.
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
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, logException: true, innerException: exc);
            }
        }
    }
}
