/*
 * Runs the resource calendar form: it reacts to its choose-from-list, link, button-combo,
 * validate, matrix-load, resize and data-selection events. Most handlers use the same round trip:
 * create an empty resource calendar document, fill it from the form with LoadFromForm, change it,
 * then write it back with LoadToForm. The combo's holiday choice works in two steps. It sets up
 * the shared DataSelector form and opens it, and the picked holiday code comes back later through
 * OnDataSelectionAfter, which expands that holiday's date ranges into rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Models.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent(FormUID: "DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // Item UIDs whose changed values make OnValidateAfter refresh the whole form from the
            // document.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Builds the resize layout from the form's XML definition. The path is relative to the
        /// process's current directory, so it depends on where the application was started.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
        }

        /// <summary>
        /// Turns menu 1283 back on for the form that just closed.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.EnableMenu("1283", true);
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Runs only when at least one row was chosen, the form is not in find mode and the list is
        /// CFL_ResourceCode. Only the first selected row's U_RscCode is used.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cflEvnt = itemEvent.CFL_Event;
            if (cflEvnt != null && cflEvnt.SelectedObjects != null && cflEvnt.SelectedObjects.Rows.Count > 0)
            {
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE && cflEvnt.ChooseFromListUID == "CFL_ResourceCode")
                {
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oRscCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    udo.U_ResourceCode = cflEvnt.SelectedObjects.GetValue("U_RscCode", 0);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // A form in add mode keeps add mode so the new record is still inserted. Any
                    // other mode is switched to update so the changed resource code can be saved.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the CodeLnk link. The resource master data form opens only when the document
        /// holds a resource table code.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    var form = itemEvent.CurrentForm;
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.oRscCalendar)
                        as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!String.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.oResource);
                    }
                    // Cancels the default link handling whether or not a form was opened.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Every item press after the event is sent to SwitchFolder, which acts only on the three
        /// tab items.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SwitchFolder(itemEvent);
        }

        /// <summary>
        /// Runs one of three actions by the combo entry chosen: CH picks holidays, RE removes past
        /// exceptions, CW replicates working-hour exceptions.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;
                ButtonCombo butt = (form.Items.Item("YouCanBtn").Specific as ButtonCombo);
                try
                {

                    // The DataSelector form's settings are static and shared. They must all be set
                    // before Dispatch loads the form, and OnDataSelectionAfter reads FormUid back
                    // later.
                    if (butt.Selected.Value.Trim() == "CH")
                    {
                        try
                        {
                            var udoObj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oRscCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                            UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                            // SQL Server takes unquoted identifiers, while the other database type
                            // needs double-quoted names. Both queries return an empty first column
                            // and the HldCode column.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = (Core.Connection.ConnectionHolder.DbType == DatabaseType.MSSQL)
                                ? "SELECT '' AS Empty, HldCode FROM OHLD"
                                : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                            UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { string.Empty, Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                            // The first grid column (the empty one) gets the default width of
                            // zero, and the holiday code column gets 375.
                            UI.Forms.Custom.DataSelector.DataSelectorForm.GridWidths = new int[] { default(int), 375 };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                    else if (butt.Selected.Value.Trim() == "RE")
                    {
                        var udoObj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oRscCalendar)
                            as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                        (udoObj as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // Walks backwards so that deleting a row does not shift the rows not yet
                        // visited. Exceptions dated before the company date are removed, and those
                        // on or after it are kept.
                        for (int i = udoObj.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            udoObj.WorkingHoursExceptions.SetCurrentLine(i);
                            DateTime date = udoObj.WorkingHoursExceptions.U_Date;
                            if (date.Date < Core.Connection.ConnectionHolder.GetCompanyDate())
                            {
                                udoObj.WorkingHoursExceptions.DelRowAtPos(i);
                            }
                        }
                        (udoObj as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    else if (butt.Selected.Value.Trim() == "CW")
                    {
                        DateTime tillDate;
                        try
                        {
                            // TillDate's value is expected as yyyyMMdd. Inserting at 6 first and
                            // then at 4 gives yyyy-MM-dd; the other order would move the second
                            // insert point. Unparsable or empty input falls into the catch below.
                            tillDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                            // The minimum and maximum DateTime values are also rejected, so
                            // replication only runs with a real end date.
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
                            var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oRscCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            // The replicator is built with the loaded document and the end date,
                            // then applied to that same document before the result is written back
                            // to the form.
                            var replicator = new Helpers.WorkingDaysExceptionsReplicator(udo, tillDate);
                            replicator.Replicate(udo);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every path, so the button shows its fixed translated caption again
                    // instead of the chosen entry.
                    butt.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                }
            }
        }

        /// <summary>
        /// The Load user data source works as a countdown. While it is above zero, each matrix load
        /// is cancelled and the count goes down by one, so a value of 2 blocks the next two loads.
        /// A value that is not numeric is ignored and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            int x;
            try
            {
                x = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (x > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (x - 1).ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only changed values in the watched controls start a refresh. The form stays frozen
        /// during the reload, and the finally block unfreezes it even when loading fails.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oRscCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                try
                {
                    form.Freeze(true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            try
            {
                // While the helper's DisableEventAfterResize flag is set, the resize is ignored
                // completely.
                if (formRestoreAdjHelper.DisableEventAfterResize) { }
                else
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // The restore/adjust helper runs before the layout resize. The layout is
                    // applied only to a visible form.
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                    if (form.Visible)
                    {
                        formresizer.Resize(ref form);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are rethrown unchanged to the caller.
                throw;
            }
        }

        /// <summary>
        /// Receives the rows chosen in the DataSelector opened by the CH combo action. The unbraced
        /// check on the selector's FormUid guards the whole form-type block below it.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid))

                    if (Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                    {
                        var form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                        try
                        {
                            form.Freeze(true);
                            
                            // Only the first selected row is used: its HldCode value, which
                            // matches the column name in the selector query. An empty selection
                            // changes nothing.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oRscCalendar) as API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                                CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                            }
                        }
                        catch (Exception exc)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }
                        finally
                        {
                            // The selector's shared state is disposed on every path, including
                            // failures, so the next selection starts fresh.
                            form.Freeze(false);
                            UI.Forms.Custom.DataSelector.DataSelectorForm.Dispose();
                            CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                        }
                    }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends events to this handler only when they come from forms of the resource calendar
        /// type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
        }

        /// <summary>
        /// Adds a holiday row to the document for every day of every range stored under the holiday
        /// code. The method returns without changes when the code is empty, the document is null or
        /// no ranges are found.
        /// </summary>
        private void CopyHolidays(string holidayCode, CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode)) return;
            if (udo == null) return;

            try
            {
                var queryManager = new Core.DI.Database.QueryManager();
                queryManager.SimpleTableName = "HLD1";
                queryManager.SetSimpleResultFields(new string[] { "StrDate", "EndDate", "Rmrks" });
                queryManager.SetSimpleWhereFields(new string[] { "HldCode" });
                using (var rs = queryManager.ExecuteSimpleParameters(string.Empty, new object[] { holidayCode }))
                {
                    var recordsCount = rs.RecordCount;
                    if (recordsCount == 0) return;
                    // Sets the current line to the last holiday row before adding rows. The U_Date
                    // and U_Remarks values set below go on that line before each Add call.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < recordsCount; i++)
                    {
                        DateTime strDate = rs.Fields.Item("StrDate").Value;
                        DateTime endDate = rs.Fields.Item("EndDate").Value;
                        string remarks = rs.Fields.Item("Rmrks").Value;

                        // A one-day range gives a single row. Otherwise every day from start to
                        // end, both included, is added: an end date two days after the start gives
                        // three rows with the same remarks.
                        if (strDate == endDate)
                        {
                            udo.Holidays.U_Date = strDate;
                            udo.Holidays.U_Remarks = remarks;
                            // Any return value other than 1 from Add counts as failure and stops
                            // the copy.
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(string.Format("{0} holiday could not be added.", strDate));
                            }
                        }
                        else
                        {
                            var dates = new List<DateTime>();
                            for (DateTime dt = strDate; dt <= endDate; dt = dt.AddDays(1))
                            {
                                dates.Add(dt);
                            }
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

                        // The record set must move on at the end of each pass, or the same range
                        // would be read again every time.
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in a new exception that keeps the original as its inner
                // exception. OnDataSelectionAfter logs it, so rows added before the failure can
                // still be written to the form.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Each tab sets its pane level (1, 2 or 3) and points the form settings at the matrix on
        /// that pane. Freezing keeps the switch from redrawing item by item.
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
                };
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
