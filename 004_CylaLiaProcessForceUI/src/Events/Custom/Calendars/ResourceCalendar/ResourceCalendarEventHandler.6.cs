/*
 * Drives the resource calendar form in the SAP Business One UI: it reacts to item,
 * choose-from-list, combo, validate, matrix-load, resize and data-selection events for form type
 * DORBEFEN_RscCalendar. Most handlers that change data follow one round trip: create a resource
 * calendar business object through UdoFactoryClass, fill it from the form with LoadFromForm,
 * change it, then push it back with LoadToForm. The "You can also" button combo starts three
 * actions: copy holidays, remove past working hours exceptions, or replicate working days
 * exceptions up to a date. Copying holidays is split in two, because OnComboSelectAfter only opens
 * the data selector and OnDataSelectionAfter later receives the chosen holiday code. The
 * validatingControls list, formresizer and formRestoreAdjHelper are set in the constructor and
 * read by the validate and resize handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Lists the item UIDs whose changed values cause a full form refresh in OnValidateAfter,
        /// loads the resize layout and creates the helper that OnFormResizeAfter consults.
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
            // The layout path is built from the process's current directory at construction time,
            // so the XML is found only when the process runs from the folder that holds UI/Forms.
            string xmlFile = System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml";
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(xmlFile);
        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.EnableMenu("1283", true);
            
        }
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Acts only when at least one row was picked, the form is not in find mode and the
                // event comes from the CFL_ResourceCode list.
                SAPbouiCOM.IChooseFromListEvent oCFLEvento = (SAPbouiCOM.IChooseFromListEvent)itemEvent.CFL_Event;
                if (oCFLEvento != null)
                    if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                        if (form.Mode != BoFormMode.fm_FIND_MODE && oCFLEvento.ChooseFromListUID == "CFL_ResourceCode")
                        {
                            // Loads the object from the form first so that pushing it back keeps
                            // every other field the user has entered, with only the resource code
                            // replaced.
                            IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_BO_ResourceCalendar);
                            (udo as UIUDOBean).LoadFromForm(form);

                            // Only the first selected row supplies the code, even when more rows
                            // were picked.
                            udo.U_ResourceCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0);
                            

                            (udo as UIUDOBean).LoadToForm(form);
                            // A new record keeps add mode so it is still added, while an existing
                            // record is marked as changed so it can be saved.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }

            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The link opens the resource table master data form for the code held in the
                // loaded object. The event is cancelled for this item even when that code is
                // empty, so the default link action never runs.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_BO_ResourceCalendar);
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.pf_MD_ResourceTable, false);

                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception raised before SetBubbleEvent leaves the event uncancelled and is
                // only logged.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Every item press passes through here, and SwitchFolder ignores items other than the
            // three tabs.
            SwitchFolder(itemEvent);        
        }
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Runs only when the selection actually changed. The finally block resets the caption
            // after any choice, failure or early return, so the combo shows its label again.
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                ButtonCombo yocanBtn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                try
                {
                    if (yocanBtn.Selected.Value.Trim() == "CH")
                    {
                        try
                        {
                            IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_BO_ResourceCalendar);
                            // Configures the static data selector and opens it. The chosen holiday
                            // code arrives later in OnDataSelectionAfter, which checks the form
                            // UID stored here. Non-SQL Server databases get quoted identifiers,
                            // and the blank first column has zero width so only holiday codes
                            // show.
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = ConnectionHolder.DbType == DatabaseType.MsSql ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                            DataSelectorForm.GridCaptions = new string[] { "", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                            DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception exc)
                        {
                            ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }
                    }
                    else if (yocanBtn.Selected.Value.Trim() == "RE")
                    {
                        // Drops every working hours exception dated before the company date,
                        // comparing only the date part.
                        IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", ObjectTypes.pf_BO_ResourceCalendar);

                        (udo as UIUDOBean).LoadFromForm(form);

                        // Walks backwards so each DelRowAtPos does not shift rows still to be
                        // visited; with rows 0 to 2 where 0 and 1 are past, i=2 is kept, then 1
                        // and 0 are deleted.
                        for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            udo.WorkingHoursExceptions.SetCurrentLine(i);
                            DateTime date = udo.WorkingHoursExceptions.U_Date;
                            if (date.Date < ConnectionHolder.GetCompanyDate(""))
                                udo.WorkingHoursExceptions.DelRowAtPos(i);
                        }
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                    else if (yocanBtn.Selected.Value.Trim() == "CW")
                    {
                        DateTime tillDate;
                        try
                        {
                            // The user data source value is read as YYYYMMDD; inserting at
                            // position 6 before position 4 keeps the second index valid, giving
                            // YYYY-MM-DD for DateTime.Parse.
                            tillDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                            // The extreme DateTime values are rejected too. A parse failure, or a
                            // value too short for Insert, lands in the catch below with the same
                            // message.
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

                        try
                        {
                            IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_BO_ResourceCalendar);
                            (udo as UIUDOBean).LoadFromForm(form);

                            // The replicator is built from the loaded object and the till date,
                            // then writes its result into that same object, which is pushed back
                            // to the form.
                            WorkingDaysExceptionsReplicator replicator = new WorkingDaysExceptionsReplicator(udo, tillDate);
                            replicator.Replicate(udo);

                            (udo as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // Failures are both logged and shown on the status bar with the
                            // exception text.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                        }
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    yocanBtn.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                }
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source acts as a countdown of matrix loads to cancel: with
                // a value of 2 the next two loads are suppressed and the third goes through. A
                // missing or non-numeric value is swallowed by the empty catch, and the load then
                // proceeds.
                int buttonState = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (buttonState > 0)
                {
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (buttonState - 1).ToString();
                }
            }
            catch { }
        }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Only changed items from validatingControls trigger the reload. The form stays frozen
            // during the reload and is unfrozen in finally even after an error.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_BO_ResourceCalendar);
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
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
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // When the helper sets DisableEventAfterResize, both the helper and the layout resize
            // are skipped for this event.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form,ref itemEvent);
            // The layout resize is applied only to visible forms, while the helper still sees
            // every resize.
            if (form.Visible)
                formresizer.Resize(ref form);            
        }
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Proceeds only when a selector target is recorded and the form is a resource
                // calendar. Forms.Item and any other error at this level are rethrown to the
                // caller.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                {
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        //Get Holidays
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pf_BO_ResourceCalendar);
                            (udo as UIUDOBean).LoadFromForm(form);

                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);

                            (udo as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Disposing both selector holders in finally clears their state for the
                        // next selection, whether or not the copy succeeded.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads each HLD1 row for the holiday code and adds one Holidays line per day from StrDate
        /// to EndDate inclusive, all with that row's remarks. For example, a row whose dates are
        /// equal adds one line, and a three-day range adds three. An empty code, a null object or
        /// zero records adds nothing. Any Add result other than 1 throws, and every error is
        /// rethrown wrapped with a copy-failure message.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;

            if (udo == null)
                return;
            try
            {
                QueryManager QM = new QueryManager();
                QM.SimpleTableName = "HLD1";
                QM.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                QM.SetSimpleWhereFields("HldCode");
                using (CTRecordset RS = QM.ExecuteSimpleParameters("", holidayCode))
                {
                    int rc = RS.RecordCount;
                    if (rc == 0) return;

                    // Positions on the last existing line before the field values for the first
                    // new line are set.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    for (int i = 0; i < rc; i++)
                    {
                        DateTime startDate = RS.Fields.Item("StrDate").Value;
                        DateTime endDate = RS.Fields.Item("EndDate").Value;
                        string remarks = RS.Fields.Item("Rmrks").Value;

                        if(startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = remarks;

                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.", startDate));
                        }
                        else
                        {
                            List<DateTime> interval = new List<DateTime>();

                            // The interval is inclusive of both ends. If EndDate is earlier than
                            // StrDate the list stays empty and that record adds no line.
                            for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
                                interval.Add(date);

                            foreach (DateTime date in interval)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remarks;

                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                            }
                        }

                        // Advances to the next HLD1 record only after all days of the current one
                        // are added.
                        RS.MoveNext();
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}",exc.Message),exc);
            }
        }

        /// <summary>
        /// Claims only events from the resource calendar form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
        }
        
        #region SwitchFolders
        /// <summary>
        /// Maps each tab to pane level 1, 2 or 3 and points the form settings at the matrix shown
        /// on that pane, so the settings apply to the visible matrix. Freezing around each switch
        /// keeps the changes from redrawing one by one.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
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
        #endregion
    }

}
