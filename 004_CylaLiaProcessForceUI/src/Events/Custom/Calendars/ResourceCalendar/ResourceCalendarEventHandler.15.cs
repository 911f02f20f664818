/*
 * Handles SAP Business One UI item events for the resource calendar form. Most handlers follow one
 * pattern: create an empty IResourceCalendar through UdoFactoryClass, fill it from the form,
 * change it, and write it back with LoadToForm. Holiday copying spans two events. The combo "CH"
 * action sets the static DataSelectorForm properties and opens the selector. OnDataSelectionAfter
 * later takes the chosen HldCode, expands that holiday's HLD1 ranges into one Holidays row per
 * day, and disposes the selector. The fields set in the constructor (validatingControls,
 * formresizer, formRestoreAdjHelper) are shared by the validate and resize handlers.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.UI.Controller;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_RscCalendar, matching the check in
    /// HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the item UIDs whose changed value triggers a full model reload in OnValidateAfter.
        /// It also prepares the resize layout and the restore helper that OnFormResizeAfter uses.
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
                // The path starts from the process working directory, so the layout XML is found
                // only when the process runs from the folder that holds "UI". The rethrow below
                // lets a missing or unreadable file fail the handler's construction.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI" + @"/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Menu 1283 is re-enabled on the form reported by the close event.
                itemEvent.CurrentForm.EnableMenu("1283", true);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var ChFLEvent = itemEvent.CFL_Event;
                // Acts only when the resource-code list returned at least one row and the form is
                // not in find mode. In every other case the event passes through untouched.
                if (ChFLEvent != null && ChFLEvent.SelectedObjects != null && ChFLEvent.SelectedObjects.Rows.Count > 0 && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE
                    && ChFLEvent.ChooseFromListUID == "CFL_ResourceCode")
                {
                    // The empty key gives a blank calendar. Loading it from the form first keeps
                    // the user's unsaved edits when the object is written back.
                    IResourceCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UD_ResourceCalendar);
                    (calendar as UIUDOBean).LoadFromForm(form);
                    // Only the first selected row is used, and only its U_RscCode column.
                    calendar.U_ResourceCode = ChFLEvent.SelectedObjects.GetValue("U_RscCode", 0);
                    (calendar as UIUDOBean).LoadToForm(form);
                    // An add-mode form stays in add mode. Any other mode is switched to update so
                    // the form treats the record as changed.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The link button opens the resource master data form for DS_ResourceTableCode as
                // read from the current form contents.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UD_ResourceCalendar);
                    (calendar as UIUDOBean).LoadFromForm(form);

                    if (!string.IsNullOrEmpty(calendar.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", calendar.DS_ResourceTableCode, ObjectTypes.UD_Resource, false);
                    }
                    // Bubbling is cancelled even when the code is empty, so the default link
                    // action never runs for CodeLnk. Errors are registered here instead of
                    // rethrown.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs after every item press; SwitchFolder ignores UIDs that are not one of the
                // three tabs.
                SwitchFolder(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The button combo serves as an action menu: the trimmed value of the selected
                // entry picks the action, and the finally block restores the caption afterwards.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    var youCanBtn = form.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo;
                    try
                    {
                        if (youCanBtn.Selected.Value.Trim() == "CH")
                        {
                            #region Load Holidays
                            try
                            {
                                IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UD_ResourceCalendar);
                                // These static selector settings are assigned before LoadForm; the
                                // row the user picks is handled later in OnDataSelectionAfter.
                                DataSelectorForm.FormUid = FormUID;
                                // The same query is written twice: unquoted for MsSql and with
                                // double-quoted identifiers for any other database type.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MsSql ?
                                    @"SELECT '' AS Empty, HldCode FROM OHLD" : @"SELECT '' AS ""Empty"", ""HldCode"" FROM OHLD";
                                DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[] { "", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                                // A width of 0 hides the placeholder first column, so only the
                                // holiday code column shows.
                                DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            catch (Exception ex)
                            {
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            #endregion
                        }
                        else if (youCanBtn.Selected.Value.Trim() == "RE")
                        {
                            #region Remove Expired Exceptions
                            IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UD_ResourceCalendar);
                            (resourceCalendar as UIUDOBean).LoadFromForm(form);
                            // Walks the exception rows from last to first so that DelRowAtPos does
                            // not shift rows not yet checked. With rows 0–3 and rows 1 and 3
                            // expired, 3 is removed first, then 1, and rows 0 and 2 are kept.
                            for (int lineId = resourceCalendar.WorkingHoursExceptions.Count - 1; lineId >= 0; lineId--)
                            {
                                resourceCalendar.WorkingHoursExceptions.SetCurrentLine(lineId);
                                // Only rows whose date part is strictly earlier than the company
                                // date are removed; a row on that date is kept.
                                if (resourceCalendar.WorkingHoursExceptions.U_Date.Date < ConnectionHolder.GetCompanyDate(""))
                                {
                                    resourceCalendar.WorkingHoursExceptions.DelRowAtPos(lineId);
                                }
                            }
                            (resourceCalendar as UIUDOBean).LoadToForm(form);
                            #endregion
                        }
                        else if (youCanBtn.Selected.Value.Trim() == "CW")
                        {
                            #region Copy Days Exceptions
                            DateTime tillDate;
                            try
                            {
                                // ValueEx is read as eight digits YYYYMMDD. The dash is inserted
                                // at index 6 before index 4 so the first insert does not move the
                                // second position: YYYYMMDD becomes YYYYMM-DD, then YYYY-MM-DD.
                                tillDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));

                                // A parse failure goes to the catch below. Both paths show the
                                // same status-bar error and return without touching the calendar;
                                // the caption is still reset by the outer finally.
                                if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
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

                            try {
                                IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UD_ResourceCalendar);
                                (resourceCalendar as UIUDOBean).LoadFromForm(form);
                                // The replicator is built from the loaded calendar and the till
                                // date, then applied to that same calendar before the result is
                                // written back to the form. Failures are registered and shown on
                                // the status bar, not rethrown.
                                WorkingDaysExceptionsReplicator replicator = new WorkingDaysExceptionsReplicator(resourceCalendar, tillDate);
                                replicator.Replicate(resourceCalendar);
                                (resourceCalendar as UIUDOBean).LoadToForm(form);
                            }
                            catch (Exception ex)
                            {
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                            }
                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Runs after every action, including the early returns on an invalid till
                        // date.
                        youCanBtn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // The "Load" user data source acts as a countdown. While it is positive, each
                    // matrix load event is cancelled and the count goes down by one, so a value of
                    // 2 cancels the next two loads. A non-numeric value makes Convert throw; the
                    // empty catch then lets the load go ahead.
                    int autoLoadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (autoLoadCounter > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (autoLoadCounter - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Reloads only when a listed control actually changed, which limits the costly
                // round trip to the header code and the three matrices.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UD_ResourceCalendar);

                    try
                    {
                        // Freezing stops redraws during the reload. The finally block unfreezes
                        // the form even when the reload fails and the error is shown instead.
                        form.Freeze(true);

                        (resourceCalendar as UIUDOBean).LoadFromForm(form, true);
                        (resourceCalendar as UIUDOBean).LoadToFormAfterLoad(form);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // While the helper sets DisableEventAfterResize, neither the helper nor the layout
                // resizer runs for this event.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                var form = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // Layout resizing is applied only to visible forms.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Proceeds only when DataSelectorHolder holds a form UID and the event's form is
                // of the resource calendar type.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {

                        form.Freeze(true);
                        // Only the entry with the lowest key in the sorted list is used, and it
                        // must contain at least one value; its "HldCode" entry becomes the holiday
                        // code.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UD_ResourceCalendar);
                            (resourceCalendar as UIUDOBean).LoadFromForm(form);
                            // An exception from CopyHolidays jumps to the catch below and skips
                            // LoadToForm, so any rows already added never reach the form.
                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], resourceCalendar);
                            (resourceCalendar as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Once the calendar form matched, the selector form and holder are
                        // disposed in every case: with or without a selection, and on failure.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Events for any other form type are not handled by this class.
                return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Appends one Holidays row for each day covered by each HLD1 range of the given holiday
        /// code. It returns without change for an empty code, a null calendar, or a code with no
        /// HLD1 rows. Any failure is rethrown as a new exception whose message carries the original
        /// message, with the original as inner exception.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            // Return if empty or null
            if (string.IsNullOrEmpty(holidayCode))
            {
                return;
            }

            // Return if calendar is null
            if (udo == null)
            {
                return;
            }

            try
            {
                var qmng = new QueryManager();
                qmng.SimpleTableName = @"HLD1";
                qmng.SetSimpleResultFields(new[] { "StrDate", "EndDate", "Rmrks" });
                // The query filters HLD1 on HldCode, using holidayCode as the parameter value.
                qmng.SetSimpleWhereFields(new string[] { "HldCode" });
                using (var recset = qmng.ExecuteSimpleParameters(string.Empty, holidayCode))
                {
                    int count = recset.RecordCount;
                    if (count == 0)
                    {
                        return;
                    }
                    // Selects the last existing Holidays row as current before the first Add. With
                    // an empty collection, the index passed is -1.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < count; i++)
                    {
                        DateTime startDate = recset.Fields.Item("StrDate").Value;
                        DateTime endDate = recset.Fields.Item("EndDate").Value;
                        string remark = recset.Fields.Item("Rmrks").Value;
                        // A one-day range adds a single row. Longer ranges are expanded day by day
                        // with both ends included, so a range from day D to day D+2 adds three
                        // rows sharing the same remark.
                        if (startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = remark;
                            // Any Add result other than 1 counts as failure and stops the whole
                            // copy. Rows added earlier stay in the object, but the caller does not
                            // write them to the form.
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(string.Format("{0} holiday could not be added.", startDate));
                            }
                        }
                        else
                        {
                            List<DateTime> list = new List<DateTime>();

                            // If EndDate is earlier than StrDate, the loop adds nothing for that
                            // record.
                            for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
                            {
                                list.Add(date);
                            }

                            foreach (DateTime date in list)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remark;
                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                                }
                            }
                        }

                        // The loop count comes from RecordCount, and MoveNext at the end of each
                        // pass moves to the next HLD1 record.
                        recset.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
            }
        }
        /// <summary>
        /// Maps each tab to its matrix and pane level: WrkHrsTab to WrkHrsMtx and pane 1, WrkHExTab
        /// to WrkHExMtx and pane 2, HolidsTab to HolidsMtx and pane 3. The form settings then
        /// target the matrix that is shown. Other UIDs change nothing, and errors are registered
        /// rather than rethrown.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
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
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

    }
}
