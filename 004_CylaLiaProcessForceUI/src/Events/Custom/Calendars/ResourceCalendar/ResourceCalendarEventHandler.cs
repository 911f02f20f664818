/*
 * Handles the user-interface events of forms whose type is DORBEFEN_RscCalendar, which HandleEvent
 * checks. Most handlers work the same way: they create an empty resource calendar document from
 * the factory, load it from the form, change it, and write it back to the form. The "YouCanBtn"
 * combo starts one of three actions: choosing holidays through a data selector, removing past
 * working-hour exceptions, or replicating working-hour exceptions up to a date. The chosen
 * holidays come back later through OnDataSelectionAfter, which reads HLD1 and adds one holiday
 * line per day. Tab presses change the pane level and the matrix bound to the form settings, and
 * resizes go through a restore helper and an XML-based layout resizer.
 */
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using System.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // OnValidateAfter reloads the form only when the changed item's UID is in this list;
            // changes to any other item are ignored there.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
            // The layout file path is built from the process's current directory, so the XML is
            // looked up relative to wherever the process was started.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
            }
            catch (Exception E)
            {
                throw; //throw the error so that the parent code can take care of it properly
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.EnableMenu("1283", true);
            }
            catch (Exception e)
            {

                throw;
            }

        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {

                throw;
            }

        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent _ChooseFromListEvent = itemEvent.CFL_Event;

                // The handler acts only if the list returned at least one row, the form is not in
                // find mode, and the event came from CFL_ResourceCode; any other choose-from-list
                // on this form passes through untouched.
                if (_ChooseFromListEvent != null && _ChooseFromListEvent.SelectedObjects != null && _ChooseFromListEvent.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && _ChooseFromListEvent.ChooseFromListUID == "CFL_ResourceCode")
                {
                    // The form is loaded into the document, the resource code is replaced with
                    // U_RscCode from the first selected row, and the document is written back so
                    // the form shows the new code together with its other current values.
                    IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCalendar) as IResourceCalendar;
                    (resourceCalendar as UIUDOBean).LoadFromForm(form);
                    resourceCalendar.U_ResourceCode = _ChooseFromListEvent.SelectedObjects.GetValue("U_RscCode", 0);
                    (resourceCalendar as UIUDOBean).LoadToForm(form);

                    // A record that is being added stays in add mode; any other mode becomes
                    // update mode so the changed code can be saved.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }


            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The link button opens master data form DORBEFEN_12 for DS_ResourceTableCode. The
                // bubble event is cancelled even when that code is empty, so the default link
                // behaviour never runs for this item.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCalendar) as IResourceCalendar;
                    (resourceCalendar as UIUDOBean).LoadFromForm(form);
                    if (!(string.IsNullOrEmpty(resourceCalendar.DS_ResourceTableCode)))
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCalendar.DS_ResourceTableCode, ObjectTypes.otAdministration);

                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Unlike most handlers here, errors are registered instead of rethrown.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Every item press is passed on; SwitchFolder ignores any UID other than the three
                // tabs.
                SwitchFolder(itemEvent);

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "YouCanBtn")
                {
                    // The action runs only when the combo selection actually changed.
                    if (itemEvent.ItemChanged)
                    {
                        Form form = itemEvent.CurrentForm;
                        ButtonCombo youCanBtn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                        try
                        {
                            // Only the values CH, RE and CW start an action; any other value just
                            // leads to the caption reset in the finally block.
                            if (youCanBtn.Selected.Value.Trim() == "CH")
                            {
                                #region Copy Holidays

                                try
                                {
                                    IResourceCalendar target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCalendar) as IResourceCalendar;
                                    // The data selector is configured through static properties
                                    // before it is loaded; the result arrives asynchronously in
                                    // OnDataSelectionAfter, and the selector is disposed there.
                                    DataSelectorForm.FormUid = FormUID;
                                    // On MSSQL the query uses unquoted identifiers; on any other
                                    // database type the column names are double-quoted. The empty
                                    // first column gets width 0 below, so only the holiday code is
                                    // visible.
                                    DataSelectorForm.DataTable =
                                        (ConnectionHolder.DbType == DatabaseType.dst_MSSQL2005 ? @"SELECT '' AS Empty, HldCode FROM OHLD" : @"SELECT '' AS ""Empty"", ""HldCode"" FROM OHLD");
                                    DataSelectorForm.Title =
                                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                    DataSelectorForm.GridCaptions = new string[]{"", Translation.GetTranslatedMessage(
                                            "DORBEFEN_ResourceCalendar_HolidayCode")};
                                    DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                    FormDispatcher.Dispatch("DataSelector").LoadForm();
                                }
                                catch (Exception E)
                                {
                                    ExceptionHandler.RegisterError(E.Message, true, E);
                                }

                                #endregion

                            }
                            else if (youCanBtn.Selected.Value.Trim() == "RE")
                            {
                                IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCalendar) as IResourceCalendar;
                                (resourceCalendar as UIUDOBean).LoadFromForm(form);
                                // The loop walks backwards so that deleting row i does not shift
                                // rows not yet visited. For example, with three rows where rows 0
                                // and 2 are past, row 2 is removed first and then row 0, and the
                                // old row 1 survives.
                                for (int i = resourceCalendar.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                                {
                                    resourceCalendar.WorkingHoursExceptions.SetCurrentLine(i);
                                    DateTime d = resourceCalendar.WorkingHoursExceptions.U_Date;
                                    // Only the date parts are compared, so exceptions dated on the
                                    // company date or later are kept.
                                    if (d.Date < ConnectionHolder.GetCompanyDate())
                                        resourceCalendar.WorkingHoursExceptions.DelRowAtPos(i);
                                }

                                (resourceCalendar as UIUDOBean).LoadToForm(form);
                            }
                            else if (youCanBtn.Selected.Value.Trim() == "CW")
                            {
                                #region Copy Working Hours Exceptions
                                DateTime tillDate;
                                try
                                {
                                    // The eight-character yyyyMMdd value becomes yyyy-MM-dd. The
                                    // dash is inserted at 6 first so that index 4 still points
                                    // between year and month. An empty or short value makes Insert
                                    // or Parse throw, which the catch below turns into the same
                                    // status bar error.
                                    tillDate = System.DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                    // The extreme DateTime values are rejected as invalid
                                    // replication limits.
                                    if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                                    {
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                                        // Both returns here sit inside the outer try, so the
                                        // finally block still resets the combo caption.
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
                                    IResourceCalendar target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCalendar) as IResourceCalendar;
                                    (target as UIUDOBean).LoadFromForm(form);
                                    // The calendar loaded from the form is given both to the
                                    // replicator's constructor and to Replicate, and the result is
                                    // written back to the form.
                                    WorkingDaysExceptionsReplicator wdReplicator = new WorkingDaysExceptionsReplicator(target, tillDate);
                                    wdReplicator.Replicate(target);
                                    (target as UIUDOBean).LoadToForm(form);
                                }
                                catch (Exception exc)
                                {
                                    // On failure the error is both logged and shown. LoadToForm is
                                    // skipped, so the form keeps the values it had before the
                                    // attempt.
                                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", exc.Message);
                                }
                                #endregion
                            }
                        }
                        catch (Exception E)
                        {
                            ExceptionHandler.RegisterError(E.Message, true, E);
                        }
                        finally
                        {
                            // The caption is reset after every action, failed or not, so the combo
                            // shows its label again instead of the last chosen option.
                            youCanBtn.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                        }
                    }
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source counts matrix loads that should be suppressed.
                    // With a value of 2, the next two load events are cancelled as the counter
                    // drops to 1 and then 0, and the third passes. A value that can't be parsed
                    // lets the event through.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }

                }
                catch
                {

                    return;
                }

            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // The reload runs only when the value really changed in one of the controls listed
                // in the constructor.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCalendar target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCalendar) as IResourceCalendar;
                    try
                    {
                        // Freezing stops the form from redrawing while it is reloaded; the finally
                        // block unfreezes it even if loading fails.
                        form.Freeze(true);

                        (target as UIUDOBean).LoadFromForm(form, true);

                        (target as UIUDOBean).LoadToFormAfterLoad(form);

                    }
                    catch (Exception e)
                    {
                        // Refresh errors are shown and registered but not rethrown, so the
                        // validation event itself goes on.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // While the helper's flag is set, neither the helper nor the layout resizer runs
                // for this resize.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                Form form = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // The XML layout is applied only to visible forms.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception E)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // The handler acts only while a selector form UID is held and the form with this
                // UID is a resource calendar form.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                {
                    Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row is used, the one with the lowest key in the
                        // sorted list; its HldCode is cast to string.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IResourceCalendar target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCalendar) as IResourceCalendar;
                            (target as UIUDOBean).LoadFromForm(form);
                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], target);
                            (target as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        // The form is unfrozen and both selector holders are disposed even when
                        // copying fails, so a later selection starts without leftover state.
                        form.Freeze(false);
                        // Because CopyHolidays throws on any failure, LoadToForm is skipped and
                        // the form keeps its previous holidays when copying fails.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the HLD1 rows for the holiday code and adds one holiday line for each day from
        /// StrDate to EndDate inclusive, with the row's remarks. An empty code, a null document or
        /// no matching rows leaves the document unchanged. Any failure is wrapped in a new
        /// exception that keeps the original as its inner exception.
        /// </summary>
        private void CopyHolidays(string holidayCode
            , IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode)) return;
            if (udo == null) return;
            try
            {
                CylaLia.Core.DI.Database.QueryManager qmgr = new CylaLia.Core.DI.Database.QueryManager();
                // The query reads StrDate, EndDate and Rmrks from HLD1, filtered on HldCode, and
                // the holiday code is passed as the parameter value.
                qmgr.SimpleTableName = "HLD1";
                qmgr.SetSimpleResultFields(new string[] { "StrDate", "EndDate", "Rmrks" });
                qmgr.SetSimpleWhereFields(new string[] { "HldCode" });
                
                using (CylaLia.Core.DI.Database.CTRecordset rs = qmgr.ExecuteSimpleParameters("", holidayCode))
                {
                    int count = rs.RecordCount;
                    if (count == 0) return;
                    // The current line is set to the last existing holiday line before new lines
                    // are added. Add must return 1; any other result aborts the whole copy with an
                    // exception.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < count; i++)
                    {
                        DateTime start = rs.Fields.Item("StrDate").Value;
                        DateTime end = rs.Fields.Item("EndDate").Value;
                        string remarks = rs.Fields.Item("Rmrks").Value;
                        // A single-day holiday adds exactly one line.
                        if (start == end)
                        {
                            udo.Holidays.U_Date = start;
                            udo.Holidays.U_Remarks = remarks;
                            if (udo.Holidays.Add()!= 1)
                                throw new Exception(String.Format("{0} holiday could not be added.", start));

                        }
                        else
                        {
                            List<DateTime> dates = new List<DateTime>();
                            // The range includes both ends: a start on day 1 and an end on day 3
                            // add three lines. If EndDate is earlier than StrDate, no line is
                            // added.
                            for (DateTime date = start; date <= end; date = date.AddDays(1))
                            {
                                dates.Add(date);
                            }
                            foreach (DateTime date in dates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(String.Format("{0} holiday could not be added.", date));

                            }
                        }
                        // The recordset moves forward once per row; without this call every pass
                        // would read the first row again.
                        rs.MoveNext();
                    }
                }

            }
            catch (Exception E)
            {
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", E.Message), E);
            }
        }

        /// <summary>
        /// Each tab maps to a pane level (working hours 1, exceptions 2, holidays 3) and points the
        /// form settings at that tab's matrix. Any other UID does nothing.
        /// </summary>
        private void SwitchFolder(CylaLia.Core.UI.Events.PItemEvent itemEvent)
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
            catch (Exception e)
            {
                // Errors are registered here, so they do not reach the rethrow in
                // OnItemPressedAfter.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
    }
}
