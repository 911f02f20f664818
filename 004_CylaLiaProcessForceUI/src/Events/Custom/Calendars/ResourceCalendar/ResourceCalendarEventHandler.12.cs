/*
 * Drives the resource calendar form by reacting to choose-from-list picks, link and tab presses,
 * the combo button's actions, matrix loads, validation, resizing and data-selector results. Most
 * handlers follow one pattern: create an empty IResourceCalendar with UdoFactoryClass, fill it
 * from the form with LoadFromForm, change it, and write it back with LoadToForm. Copying holidays
 * takes two steps. The "CH" combo choice sets static DataSelectorForm properties and opens the
 * DataSelector form. Later, OnDataSelectionAfter takes the chosen HldCode, expands its HLD1 rows
 * into one-day holiday lines and disposes the selector state. The constructor prepares the
 * refresh-triggering control list and the resize helpers that the other handlers rely on.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using Core.UI;
    using Tools;

    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_RscCalendar, the same type that HandleEvent
    /// checks.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // Item UIDs whose changed validation makes OnValidateAfter reload the whole form; any
            // other item is ignored there.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
            
            // Both resize objects are created here so that OnFormResizeAfter can use them on the
            // first resize without a null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process working directory, so the file is only
            // found if the add-on runs from its install folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory +
                                             "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
        }

        #region FormEvents

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Re-enables menu "1283" on the form once it has closed.
                itemEvent.CurrentForm.EnableMenu("1283", true);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;

                // Acts only when at least one row was picked, the form is not in find mode, and
                // the list is CFL_ResourceCode; only row 0's U_RscCode is used.
                if ((CFL_Event?.SelectedObjects != null) 
                    && (CFL_Event.SelectedObjects.Rows.Count > 0)
                    && (form.Mode != BoFormMode.fm_FIND_MODE)
                    && (CFL_Event.ChooseFromListUID == "CFL_ResourceCode"))
                {
                    // The whole form is loaded into the document first, so LoadToForm writes every
                    // other field back unchanged and only the resource code differs.
                    IResourceCalendar doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                    (doc as UIUDOBean).LoadFromForm(form);
                    doc.U_ResourceCode = CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                    (doc as UIUDOBean).LoadToForm(form);
                    // Add mode is kept as is; in any other mode the form is put into update mode
                    // to mark it as changed.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemUID == "CodeLnk")
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCalendar doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                    (doc as UIUDOBean).LoadFromForm(form);
                    // The master data form opens only when the resource table code is non-empty.
                    // The bubble is stopped either way, so the link's default action never runs.
                    if (!String.IsNullOrEmpty(doc.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", doc.DS_ResourceTableCode, ProcessForce.API.Core.ObjectTypes.rsc, false);
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Errors are registered and shown instead of rethrown, so a failed open does not
                // break event processing.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchFolder ignores every item that is not one of the three tab UIDs.
                SwitchFolder(itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only to a real change of the "You can also" button combo; the selected
                // value's trimmed code picks the action.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    var btn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;

                    try
                    {
                        if (btn.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                IResourceCalendar doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                                // These settings are static, so they are read by the next
                                // DataSelector form that loads.
                                DataSelectorForm.FormUid = FormUID;
                                // MSSQL gets unquoted identifiers, and any other database type
                                // gets double-quoted ones. The leading empty column exists only to
                                // fill the zero-width first grid column.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == global::CylaLia.Core.Connection.DatabaseType.MSSQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                                DataSelectorForm.Title = global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[] { "", global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                                // Width 0 hides the first, empty column; the holiday code column
                                // is 375 wide.
                                DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                global::CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            catch (Exception error)
                            {
                                ExceptionHandler.RegisterError(error.Message, true, error);
                            }
                        }
                        else if (btn.Selected.Value.Trim() == "RE")
                        {
                            IResourceCalendar doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                            (doc as UIUDOBean).LoadFromForm(form);
                            // Rows are walked from the last to the first so that deleting row i
                            // does not shift rows not yet checked. With three rows where rows 0
                            // and 2 are past, row 2 is deleted, row 1 is kept, then row 0 is
                            // deleted.
                            for (var i = doc.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                doc.WorkingHoursExceptions.SetCurrentLine(i);
                                var t = doc.WorkingHoursExceptions.U_Date;
                                // Only exceptions dated strictly before the company date are
                                // removed, so rows dated on the company date itself stay.
                                if (t.Date < CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate())
                                {
                                    doc.WorkingHoursExceptions.DelRowAtPos(i);
                                }
                            }
                            (doc as UIUDOBean).LoadToForm(form);
                        }
                        else if (btn.Selected.Value.Trim() == "CW")
                        {
                            DateTime date;

                            try
                            {
                                // TillDate's ValueEx holds yyyyMMdd digits. Inserting "-" at index
                                // 6 first leaves index 4 unchanged, so the two inserts give
                                // yyyy-MM-dd, which DateTime.Parse accepts.
                                date = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                // A minimum or maximum DateTime is rejected with the same message
                                // as a value that fails to parse.
                                if (date == DateTime.MinValue || date == DateTime.MaxValue)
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
                                IResourceCalendar doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                                (doc as UIUDOBean).LoadFromForm(form);
                                // The replicator is built from the loaded document and the till
                                // date, and its result reaches the form only through the
                                // LoadToForm that follows.
                                new WorkingDaysExceptionsReplicator(doc, date).Replicate(doc);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                            catch (Exception error)
                            {
                                ExceptionHandler.RegisterError(error.Message, true, error);
                                // Besides registering the error, the status bar shows the
                                // replication message with the exception text as its argument.
                                global::CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", new object[] { error.Message });
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        ExceptionHandler.RegisterError(error.Message, true, error);
                    }
                    finally
                    {
                        // Runs whichever branch was taken, and even when one failed, so the button
                        // caption always returns to the translated default.
                        btn.Caption = global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception e)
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
                    // "Load" is a countdown. While it is positive, each matrix load is stopped and
                    // the value drops by one, so a value of 2 blocks the next two loads. A value
                    // that fails to convert throws, that exception is swallowed, and the load goes
                    // ahead.
                    var value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if(value > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                    }
                }
                catch
                {

                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                
                if (itemEvent.ItemChanged)
                {
                    if (validatingControls.Contains(itemEvent.ItemUID))
                    {
                        // The document is created outside the try block, so only the load, the
                        // reload and the unfreeze are covered by the error handling below.
                        IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                        try
                        {
                            // The form is frozen during the reload so the matrices are redrawn
                            // once. The finally block always unfreezes it, even if loading fails.
                            form.Freeze(true);
                            (udo as UIUDOBean).LoadFromForm(form, true);
                            (udo as UIUDOBean).LoadToFormAfterLoad(form);
                        }
                        catch (Exception exc)
                        {
                            global::CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object [] {exc.Message});
                            ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper's flag is set, this resize event is skipped entirely.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                SAPbouiCOM.Form _oForm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(_oForm, ref itemEvent);

                // Layout resizing from the XML info is done only for visible forms.
                if (_oForm.Visible)
                    formresizer.Resize(ref _oForm);
            }
            catch (Exception oEx)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Proceeds only when DataSelectorHolder has a form UID and the target form is a
                // resource calendar, so selections meant for other forms are left alone.
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        form.Freeze(true);
                        // data is a SortedList, so Keys[0] is the lowest key; only that first
                        // selected row's HldCode is copied, and an empty selection changes
                        // nothing.
                        if (data.Count > 0)
                        {
                            if (data[data.Keys[0]].Count > 0)
                            {
                                IResourceCalendar doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                                (doc as UIUDOBean).LoadFromForm(form);
                                CopyHolidays((string)data[data.Keys[0]]["HldCode"], doc);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        ExceptionHandler.RegisterError(error.Message, true, error);
                    }
                    finally
                    {
                        // Unfreezing and disposing both selector states happen even after an error
                        // or an empty selection, so the next selection starts clean.
                        form.Freeze(false);
                        CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Dispose();
                        CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        #endregion

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Dispatch is limited to forms of type DORBEFEN_RscCalendar.
                return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends one holiday line per day for each HLD1 row of the given holiday code. It returns
        /// with no change for an empty code, a null document or a code with no rows.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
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
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "HLD1";
                queryManager.SetSimpleResultFields(new string[] { "StrDate", "EndDate", "Rmrks" });
                queryManager.SetSimpleWhereFields(new string[] { "HldCode" });
                using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(string.Empty, new object[] { holidayCode }))
                {
                    int totalCount = recordSet.RecordCount;
                    if (totalCount == 0)
                    {
                        return;
                    }
                    // The holiday collection is set to its last line before adding; each Add must
                    // return 1, or an exception stops the copy.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < totalCount; i++)
                    {
                        DateTime startDate = recordSet.Fields.Item("StrDate").Value;
                        DateTime endDate = recordSet.Fields.Item("EndDate").Value;
                        string remarks = recordSet.Fields.Item("Rmrks").Value;
                        // A one-day holiday adds one line. A range adds one line per day with both
                        // ends included, so a start date and an end two days later give three
                        // lines; an end before the start adds nothing.
                        if (startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = remarks;
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(string.Format("{0} holiday could not be added.", startDate));
                            }
                        }
                        else
                        {
                            List<DateTime> dates = new List<DateTime>();
                            for (var day = startDate; day <= endDate; day = day.AddDays(1))
                                dates.Add(day);
                            foreach (var date in dates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                                }
                            }
                        }
                        // The recordset is advanced only after all lines for the current row are
                        // added.
                        recordSet.MoveNext();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a failed Add, is rethrown with a wrapping message and the
                // original exception kept as the inner one.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", e.Message), e);
            }
        }

        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Each tab maps to its own matrix and pane: WrkHrsTab to pane 1, WrkHExTab to pane
                // 2, HolidsTab to pane 3. The form is frozen while switching and Settings is
                // pointed at the visible matrix.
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
                // Errors are registered and not rethrown, so a failed tab switch does not reach
                // OnItemPressedAfter's catch.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
    }
}
