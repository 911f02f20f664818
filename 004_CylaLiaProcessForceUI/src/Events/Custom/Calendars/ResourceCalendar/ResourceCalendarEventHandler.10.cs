/*
 * Handles the item events of the resource calendar form. Each handler that changes data asks the
 * factory for a fresh resource calendar object, fills it from the form, edits it and writes it
 * back, so the form's data sources are the only state kept between events. The "You can also"
 * combo offers three actions: copy a holiday set, remove past working-hours exceptions, or
 * replicate exceptions up to a date. Copying holidays runs in two steps: static DataSelectorForm
 * settings are filled before the selector opens, and the user's pick comes back later in
 * OnDataSelectionAfter, which calls CopyHolidays and then disposes the selector state. Tab presses
 * switch panes, listed controls trigger a full reload on validate, and resizing is passed to two
 * helper objects.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// Binds this handler to the form type that HandleEvent and OnDataSelectionAfter also compare
    /// against.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // Controls whose changed value makes OnValidateAfter rebuild the form from a reloaded
            // calendar object: the code field and the three matrices.
            this.validatingControls = new List<string>();
            this.validatingControls.Add("CodeTbx");
            this.validatingControls.Add("WrkHrsMtx");
            this.validatingControls.Add("WrkHExMtx");
            this.validatingControls.Add("HolidsMtx");

            this.InitializeFormResizeInfo();

            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The resize layout is read from an XML file found relative to the process working
            // directory, so it resolves only when the add-on runs from its install folder.
            this.formresizer = new global::CylaLia.Core.UI.Tools.FormResizeInfo(string.Concat(Environment.CurrentDirectory,"\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml"));
        }

        public override void OnFormCloseAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Turns menu 1283 back on when the form closes.
            itemEvent.CurrentForm.EnableMenu("1283", true);
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form udoForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            // Acts only when at least one row was picked, and never in find mode, where the field
            // serves as a search criterion.
            if ((chooseFromListEvent != null) && (chooseFromListEvent.SelectedObjects != null) && (chooseFromListEvent.SelectedObjects.Rows.Count > 0) && (udoForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE))
            {
                if (chooseFromListEvent.ChooseFromListUID == "CFL_ResourceCode")
                {
                    IResourceCalendar udo = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.ResourceCalendar);
                    (udo as UIUDOBean).LoadFromForm(udoForm);
                    // Takes only the first selected row's U_RscCode; any further selected rows are
                    // ignored.
                    udo.U_ResourceCode = chooseFromListEvent.SelectedObjects.GetValue("U_RscCode", 0);
                    (udo as UIUDOBean).LoadToForm(udoForm);
                    // Marks an existing record as changed so it can be saved; in add mode the form
                    // stays in add mode.
                    if (udoForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) udoForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The link button next to the resource field opens the linked resource master data
                // record.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    SAPbouiCOM.Form udoForm = itemEvent.CurrentForm;
                    IResourceCalendar udo = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.ResourceCalendar);
                    (udo as UIUDOBean).LoadFromForm(udoForm);
                    // The master data form opens only when the calendar has a resource table code;
                    // otherwise the press does nothing.
                    if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode, ObjectTypes.Resource, false);
                    }
                    // Cancels the default link behaviour in every case, including when no master
                    // data form was opened.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged == true)
            {
                SAPbouiCOM.Form udoForm = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo youCanBtn = udoForm.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo;
                try
                {
                    // "CH" starts the holiday copy. Only the selector is prepared here; the rows
                    // are added in OnDataSelectionAfter once the user picks a holiday set.
                    if (youCanBtn.Selected.Value.Trim() == "CH")
                    {
                        try
                        {
                            IResourceCalendar udo = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.ResourceCalendar);
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                            // Same query in two SQL dialects: MSSQL takes bare identifiers, other
                            // databases get double-quoted ones. The blank first column is hidden
                            // by its zero width below.
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable =  CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title =  CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { string.Empty, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            // DataSelectorForm is configured through static members, so all of
                            // them must be set before the form is dispatched.
                            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                    else if (youCanBtn.Selected.Value.Trim() == "RE")
                    {
                        IResourceCalendar udo = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.ResourceCalendar);
                        (udo as UIUDOBean).LoadFromForm(udoForm);
                        // Walks the exception rows backwards so that deleting a row does not shift
                        // the rows still to be checked.
                        for (int currentLine = udo.WorkingHoursExceptions.Count - 1; currentLine >= 0; currentLine--)
                        {
                            udo.WorkingHoursExceptions.SetCurrentLine(currentLine);
                            DateTime exceptionDate = udo.WorkingHoursExceptions.U_Date;
                            // Only rows dated strictly before the company date are removed; rows
                            // dated on the company date stay.
                            if (exceptionDate.Date < (CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(""))) udo.WorkingHoursExceptions.DelRowAtPos(currentLine);
                        }
                        (udo as UIUDOBean).LoadToForm(udoForm);
                    }
                    else if (youCanBtn.Selected.Value.Trim() == "CW")
                    {
                        DateTime tillDate;
                        try
                        {
                            // The TillDate value has the form YYYYMMDD. Inserting at position 6
                            // first and then at 4 keeps both insert positions valid, giving
                            // YYYY-MM-DD for DateTime.Parse.
                            tillDate = DateTime.Parse(udoForm.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                            // A date that parses but equals a DateTime boundary value is rejected
                            // with the same message as one that fails to parse.
                            if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                                return;
                            }
                        }
                        catch
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                            return;
                        }
                        try
                        {
                            IResourceCalendar udo = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.ResourceCalendar);
                            (udo as UIUDOBean).LoadFromForm(udoForm);
                            // The replicator receives the calendar both in its constructor and in
                            // Replicate; the result is written back only if no exception occurs.
                            new WorkingDaysExceptionsReplicator(udo, tillDate).Replicate(udo);
                            (udo as UIUDOBean).LoadToForm(udoForm);
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every path, including the early returns in the "CW" branch, so the
                    // combo always shows its generic caption again.
                    youCanBtn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                // "Load" is a countdown held in a user data source. While it is above zero, each
                // matrix load is cancelled and the counter drops by one. For example, a value of 2
                // skips the next two loads.
                Int32 currentLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentLoad > 0)
                {
                    base.SetBubbleEvent(false);
                    // A value that cannot be converted to an integer is ignored by the empty catch
                    // below, and the load goes ahead.
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoad - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Reacts only to a real change in one of the controls listed in the constructor.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.ResourceCalendar);
                try
                {
                    // The form is frozen during the reload and unfrozen in the finally block, even
                    // if the reload fails.
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch(Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (this.formRestoreAdjHelper.DisableEventAfterResize) return;
            var udoForm = itemEvent.CurrentForm;

            this.formRestoreAdjHelper.OnFormResize(udoForm, ref itemEvent);


            if (udoForm.Visible) this.formresizer.Resize(ref udoForm);
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // The handler is called for any data selection. It acts only when a selection is
            // pending in the holder and the target form is a resource calendar.
            if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the first selected row is used, taken through the first key of the
                    // sorted list. An empty selection adds nothing but still disposes the
                    // selector.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IResourceCalendar udo = UdoFactoryClass.CreateDocument(String.Empty,ObjectTypes.ResourceCalendar);
                        (udo as UIUDOBean).LoadFromForm(form);
                        CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // Both static selector holders are cleared on every path, so the next selector
                    // use starts from empty settings.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Dispose();
                    CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to events raised by resource calendar forms.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
            return result;
        }

        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            // An empty code or a null calendar is a silent no-op rather than an error.
            if (string.IsNullOrEmpty(holidayCode)) return;
            if (udo == null) return;
            try
            {
                CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qm.SetSimpleWhereFields("HldCode");
                // Reads the start date, end date and remarks of every period in the holiday set
                // through a single parameterized query on the code.
                using (var holidayRS = qm.ExecuteSimpleParameters("", new object[] { holidayCode }))
                {
                    var recordCount = holidayRS.RecordCount;
                    if (recordCount == 0) return;
                    // Puts the cursor on the last holiday row, which each Add call below fills and
                    // appends.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < recordCount; i++)
                    {
                        DateTime startDate = (DateTime)holidayRS.Fields.Item("StrDate").Value;
                        DateTime endDate = (DateTime)holidayRS.Fields.Item("EndDate").Value;
                        string remarks = (string)holidayRS.Fields.Item("Rmrks").Value;

                        // A one-day period adds one row. A longer period adds one row per day,
                        // both ends included: a period running from the 1st to the 3rd adds three
                        // rows that share the same remarks.
                        if (startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = remarks;
                            // Any Add result other than 1 stops the copy. Rows added before the
                            // failure stay in the object, but the caller skips writing it back.
                            if (udo.Holidays.Add() != 1) throw new Exception(string.Format("{0} holiday could not be added.", startDate));
                        }
                        else
                        {
                            List<DateTime> dateList = new List<DateTime>() ;
                            // If the end date falls before the start date, the loop adds no dates
                            // and the period is skipped.
                            for (DateTime dayCounter = startDate; dayCounter <= endDate; dayCounter = dayCounter.AddDays(1))
                            {
                                dateList.Add(dayCounter);
                            }
                            foreach (DateTime date in dateList)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1) throw new Exception(string.Format("{0} holiday could not be added.", date));
                            }
                        }
                        // Moves to the next period; without this step every iteration would
                        // re-read the first record.
                        holidayRS.MoveNext();
                    }
                }
            } 
            catch (Exception ex) 
            {
                // Wraps any failure with a holiday-copy message and keeps the original exception
                // as the inner exception, for the caller's error handler.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}",
                    ex.Message), ex);
            }
        }

        
        private void SwitchFolder(CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Each tab selects its pane (1, 2 or 3) and points form settings at that pane's
                // matrix. Presses on any other item fall through without effect.
                switch (itemEvent.ItemUID)
                {
                    case "WrkHrsTab":
                        // Freezing while the pane changes avoids redrawing the form mid-switch.
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "WrkHrsMtx";
                        form.PaneLevel = 1;
                        form.Freeze(false);
                        break;
                    case "WrkHExTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "WrkHExMtx";
                        form.PaneLevel = 2;
                        form.Freeze(false);
                        break;
                    case "HolidsTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "HolidsMtx";
                        form.PaneLevel = 3;
                        form.Freeze(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
