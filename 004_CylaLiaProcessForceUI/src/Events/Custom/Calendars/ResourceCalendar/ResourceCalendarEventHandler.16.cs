/*
 * Handles item events on the resource calendar form by moving data between the form and a resource
 * calendar document object. Most actions follow the same cycle: create an empty document with
 * UdoFactoryClass, fill it from the form with LoadFromForm, change its lines, then write it back
 * with LoadToForm. The "YouCanBtn" button combo offers three actions: removing working hour
 * exceptions dated before the company date, replicating working day exceptions up to a chosen
 * date, and picking a holiday code through a shared data selector form. Holiday copying finishes
 * later in OnDataSelectionAfter, which expands each holiday range into one line per day. Tab
 * presses switch pane and matrix settings, and validation of the listed controls reloads the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ResourceHandling.ResourceConfigurationForm;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using Translations = CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// Handles item events for the resource calendar form; HandleEvent limits it to forms of type
    /// DORBEFEN_RscCalendar.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // Items whose validation, when their value changed, triggers the full reload in
            // OnValidateAfter.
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
            // The layout file path is resolved against the process working directory, not the
            // assembly location.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(
                  Environment.CurrentDirectory + @"\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Turns menu "1283" back on for the form once it has closed.
            itemEvent.CurrentForm.EnableMenu("1283", true);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent CFLEvent = itemEvent.CFL_Event;
            // Acts only when at least one row was chosen, the form is not in find mode, and the
            // event comes from CFL_ResourceCode.
            if (CFLEvent != null && CFLEvent.SelectedObjects != null && CFLEvent.SelectedObjects.Rows.Count > 0 &&
                 (form.Mode != BoFormMode.fm_FIND_MODE) && CFLEvent.ChooseFromListUID == "CFL_ResourceCode")
            {

                // The resource code from the first selected row is set on the document rather than
                // on the field, and the whole document is then written back to the form.
                IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", ObjectTypes.Rsc_Calendar);
                (udo as UIUDOBean).LoadFromForm(form);
                udo.U_ResourceCode = CFLEvent.SelectedObjects.GetValue("U_RscCode", 0);
                (udo as UIUDOBean).LoadToForm(form);

                // A form in add mode keeps its mode; any other mode is switched to update mode so
                // the change can be saved.
                if (form.Mode != BoFormMode.fm_ADD_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }



            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The link button opens the master data form DORBEFEN_12 for the document's
                // resource table code when that code is non-empty. The default link action is
                // cancelled whether or not a form was opened.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    var udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Rsc_Calendar);
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode);
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged is checked so the handler runs only when an entry was actually chosen in
            // the combo.
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;
                var btn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                try
                {
                    // The combo values are compared after trimming: CH copies holidays, RE removes
                    // past exceptions, CW copies working days.
                    if (btn.Selected.Value.Trim() == "CH")
                    {
                        #region CANCEL HOLIDAYS

                        try
                        {
                            IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Rsc_Calendar);
                            // The selector is configured through static properties before
                            // LoadForm, and its result arrives later in OnDataSelectionAfter. The
                            // query differs only in quoting: SQL Server gets bare identifiers,
                            // other database types get double-quoted ones. The empty first column
                            // has width 0, so it is not shown.
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SQLServer ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            DataSelectorForm.Title = Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                            DataSelectorForm.GridCaptions = new string[] { "", Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                            DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception exn)
                        {
                            ExceptionHandler.RegisterError(exn.Message, showMessage: true, exn);
                        }

                        #endregion
                    }
                    else if (btn.Selected.Value.Trim() == "RE")
                    {
                        #region REMOVE EXCEPTIONS FOR EXCEPTIONS BEFORE TODAY

                        IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Rsc_Calendar);
                        (udo as UIUDOBean).LoadFromForm(form);
                        // The loop runs backwards so that deleting a row never shifts rows not yet
                        // visited. For example, with three rows, deleting index 2 leaves indexes 1
                        // and 0 where they were.
                        for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            udo.WorkingHoursExceptions.SetCurrentLine(i);
                            // Only the date part is compared. A row dated exactly on the company
                            // date is kept, and only strictly earlier rows are removed.
                            if (udo.WorkingHoursExceptions.U_Date.Date < ConnectionHolder.GetCompanyDate())
                                udo.WorkingHoursExceptions.DelRowAtPos(i);
                        }
                        (udo as UIUDOBean).LoadToForm(form);

                        #endregion
                    }
                    else if (btn.Selected.Value.Trim() == "CW")
                    {
                        #region COPY WORKING DAYS

                        DateTime tillDateValue;
                        try
                        {
                            string tillDate = form.DataSources.UserDataSources.Item("TillDate").ValueEx;
                            // ValueEx is expected as YYYYMMDD. Inserting a dash at 6 and then at 4
                            // gives YYYY-MM-DD for DateTime.Parse. A short or empty value makes
                            // Insert or Parse throw, which ends in the same error message and
                            // return as a min or max date.
                            tillDateValue = DateTime.Parse(tillDate.Insert(6, "-").Insert(4, "-"));
                            if (tillDateValue == DateTime.MinValue || tillDateValue == DateTime.MaxValue)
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
                            var masterUdo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Rsc_Calendar);
                            (masterUdo as UIUDOBean).LoadFromForm(form);
                            // The replicator is built from the document and applied to that same
                            // document before it is written back.
                            var replicator = new WorkingDaysExceptionsReplicator(masterUdo, tillDateValue);
                            replicator.Replicate(masterUdo);
                            (masterUdo as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception exn)
                        {
                            ExceptionHandler.RegisterError(exn.Message, showMessage: true, exn);
                            // A replication failure is registered and also shown on the status bar
                            // with the exception message.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", exn.Message);
                        }

                        #endregion
                    }
                }
                catch (Exception exn)
                {
                    ExceptionHandler.RegisterError(exn.Message, showMessage: true, exn);
                }
                finally
                {
                    // In finally, the combo caption is reset whichever action ran, returned early,
                    // or failed.
                    btn.Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown. While it is positive, each
                // matrix load event is cancelled and the counter is decremented, so a value of 2
                // skips the next two loads. A non-numeric value throws, the exception is
                // swallowed, and the load goes ahead.
                int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCount > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Rsc_Calendar);
                try
                {
                    // The form is frozen while it is reloaded from and back into the document, and
                    // finally unfreezes it even when the reload fails.
                    form.Freeze(true);

                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception exn)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exn.Message);
                    ExceptionHandler.RegisterError(exn.Message, showMessage: true, exn);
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
            // The helper can suppress resize handling entirely. The layout resize itself is
            // applied only while the form is visible.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // The selector holder must still carry a form id. Beyond that, the event's own FormUid
            // decides which form is handled, and only resource calendar forms are.
            string theFormUID = DataSelectorHolder.FormUid;
            if (string.IsNullOrEmpty(theFormUID)) return;
            if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);

                    // Only the first entry of the sorted selection, the lowest key, is used, and
                    // only its HldCode column is read.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Rsc_Calendar);
                        (udo as UIUDOBean).LoadFromForm(form);
                        // If CopyHolidays throws, LoadToForm is skipped, so the form keeps its
                        // previous holiday lines.
                        CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception exn)
                {
                    ExceptionHandler.RegisterError(exn.Message, showMessage: true, exn);
                }
                finally
                {
                    form.Freeze(false);

                    // Both selector holders are disposed on this path, after success or failure,
                    // so the next selection starts without the old state.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
        }

        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            // An empty code or a null document returns silently and adds nothing.
            if (string.IsNullOrEmpty(holidayCode)) return;
            if (udo == null) return;

            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qm.SetSimpleWhereFields("HldCode");
                // Reads the start date, end date and remarks of every HLD1 row whose HldCode
                // equals the given code.
                using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, holidayCode))
                {
                    int rc = rs.RecordCount;
                    if (rc == 0) return;

                    // Positions on the last existing holiday line before adding. Each Add must
                    // return 1, otherwise an exception stops the copy.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < rc; i++)
                    {
                        DateTime holidayBegin = (DateTime)rs.Fields.Item("StrDate").Value;
                        DateTime holidayEnd = (DateTime)rs.Fields.Item("EndDate").Value;
                        string remarks = (string)rs.Fields.Item("Rmrks").Value;

                        // A one-day holiday adds one line. A range adds one line per day, both
                        // ends included, each with the same remarks. For example, a begin on day 1
                        // and an end on day 3 give lines for days 1, 2 and 3. An end date before
                        // the begin date adds nothing.
                        if (holidayBegin == holidayEnd)
                        {
                            udo.Holidays.U_Date = holidayBegin;
                            udo.Holidays.U_Remarks = remarks;
                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.", holidayBegin));
                        }
                        else
                        {
                            List<DateTime> daysBetween = new List<DateTime>();
                            for (DateTime day = holidayBegin; day <= holidayEnd; day = day.AddDays(1))
                                daysBetween.Add(day);

                            foreach (DateTime day in daysBetween)
                            {
                                udo.Holidays.U_Date = day;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", day));
                            }
                        }
                        // The cursor advances once per record, and the loop is bounded by the
                        // RecordCount read before it.
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception exn)
            {
                // Any failure is rethrown wrapped with context. Lines already added stay on the
                // document, but the caller does not write it back.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", exn.Message), exn);
            }
        }

        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Each tab selects its pane level (1, 2 or 3) and points the form settings at the
                // matching matrix. Presses on any other item change nothing, although this runs
                // after every item press.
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
            catch (Exception exn)
            {
                ExceptionHandler.RegisterError(exn.Message, showMessage: true, exn);
            }
        }
    }
}
