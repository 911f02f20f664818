/*
 * Handles the user interface events of the resource calendar form: the form type
 * "DORBEFEN_RscCalendar" is matched in HandleEvent. Most handlers follow one round trip: they
 * create an empty IResourceCalendar bean through UdoFactoryClass, call LoadFromForm to copy the
 * current screen values into it, change the bean, then call LoadToForm to write it back. Copying
 * holidays takes two steps. Choosing "CH" in the YouCanBtn combo configures and opens the
 * DataSelector form. OnDataSelectionAfter then receives the chosen holiday code, and CopyHolidays
 * appends that code's HLD1 periods to the Holidays lines. The validatingControls list, formresizer
 * and formRestoreAdjHelper are set up once in the constructor and read by the validate and resize
 * handlers.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Connection.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Services.Configuration;
using CylaLia.Core.Services.Configuration.Properties;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.GeneralData.InvetoryGenEntry;
using CylaLia.ProcessForce.API.Interfaces;
using CylaLia.ProcessForce.API.ProductionOrder;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.UDO.FormControllers.Processes;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.ExtensionMethods;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // These item UIDs (the code textbox and the three matrices) are the only ones whose
            // changes make OnValidateAfter reload and redraw the whole form.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");

            // Both resize objects must exist before any resize event, because OnFormResizeAfter
            // uses both of them without a null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML is found relative to Environment.CurrentDirectory, so it resolves
            // against the process working directory when the handler is constructed.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.EnableMenu("1283", true);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;

            // A resource is applied only when the "CFL_ResourceCode" list returned at least one
            // row and the form is not in find mode; only the first selected row (index 0) is read.
            if (CFL_Event != null && CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && CFL_Event.ChooseFromListUID == "CFL_ResourceCode")
            {
                // Loading the bean from the form first keeps every other field on screen intact,
                // because LoadToForm writes the whole bean back after only U_ResourceCode has
                // changed.
                IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                (resourceCalendar as UIUDOBean).LoadFromForm(form);
                resourceCalendar.U_ResourceCode = CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                (resourceCalendar as UIUDOBean).LoadToForm(form);

                // In add mode the mode is left alone; in any other mode the form is switched to
                // update mode so the changed resource can be saved.
                if (form.Mode != BoFormMode.fm_ADD_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                    (resourceCalendar as UIUDOBean).LoadFromForm(form);
                    // With no resource code, no master data form opens, but the event is still
                    // cancelled below.
                    if (!String.IsNullOrEmpty(resourceCalendar.DS_ResourceTableCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCalendar.DS_ResourceTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.rt_resource, false);
                    }
                    // Cancelling the bubble stops the default link-button handling for "CodeLnk",
                    // so only the form opened above appears.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after every item press; SwitchFolder ignores any item that is not one of the
            // three tabs.
            SwitchFolder(itemEvent);
        }

        /*Private tab switcher for form below.*/
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Each tab maps to one matrix and one pane: WrkHrsTab to WrkHrsMtx and pane 1,
                // WrkHExTab to WrkHExMtx and pane 2, HolidsTab to HolidsMtx and pane 3. Freezing
                // keeps the form from redrawing between the settings change and the pane change.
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
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The combo offers three actions, keyed by the trimmed selected value: "CH" copies
            // holidays, "RE" removes past working-hour exceptions, and "CW" runs the working-days
            // replication up to TillDate. Nothing runs unless ItemChanged is set.
            if (itemEvent.ItemUID == "YouCanBtn")
            {
                if (itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;
                    SAPbouiCOM.ButtonCombo combo = form.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo;
                    try
                    {
                        if (combo.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                                // The selector is configured entirely through static properties
                                // before it is dispatched; its result arrives later in
                                // OnDataSelectionAfter, which checks the stored form UID.
                                DataSelectorForm.FormUid = FormUID;
                                // SQL Server accepts the unquoted identifiers; every other
                                // database type gets the same query with double-quoted
                                // identifiers.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == DatabaseType.odbcdt_SqlServer
                                    ? "SELECT '' AS Empty, HldCode FROM OHLD"
                                    : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new[]
                                {
                                    "",
                                    Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode")
                                };
                                // Width 0 hides the placeholder "Empty" column, so only the
                                // holiday code column (375) is visible.
                                DataSelectorForm.GridWidths = new[] { 0, 375 };
                                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                        }
                        else if (combo.Selected.Value.Trim() == "RE")
                        {
                            IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                            (resourceCalendar as UIUDOBean).LoadFromForm(form);
                            for (int i = resourceCalendar.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                resourceCalendar.WorkingHoursExceptions.SetCurrentLine(i);
                                DateTime exceptionDate = resourceCalendar.WorkingHoursExceptions.U_Date;
                                // Only exceptions dated strictly before the company date are
                                // removed; an exception on the company date itself stays.
                                if (exceptionDate.Date < ConnectionHolder.GetCompanyDate(""))
                                {
                                    resourceCalendar.WorkingHoursExceptions.DelRowAtPos(i);
                                }
                            }
                            (resourceCalendar as UIUDOBean).LoadToForm(form);
                        }
                        else if (combo.Selected.Value.Trim() == "CW")
                        {
                            DateTime tillDate;
                            try
                            {
                                // ValueEx is the eight-digit yyyyMMdd form of the date. Inserting
                                // at 6 first keeps position 4 valid: yyyyMMdd becomes yyyyMM-dd
                                // and then yyyy-MM-dd, which DateTime.Parse accepts.
                                tillDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));

                                // The extreme DateTime values are refused as replication limits.
                                if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                                    return;
                                }

                            }
                            catch
                            {
                                // An empty or short ValueEx makes Insert throw, and a malformed
                                // string makes Parse throw; both end here with the same message.
                                // The finally block still resets the combo caption after the
                                // return.
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                                return;
                            }

                            try
                            {
                                IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                                (resourceCalendar as UIUDOBean).LoadFromForm(form);
                                // Replicate works on the same bean that LoadToForm writes back, so
                                // whatever it changes appears on the form.
                                new WorkingDaysExceptionsReplicator(resourceCalendar, tillDate).Replicate(resourceCalendar);
                                (resourceCalendar as UIUDOBean).LoadToForm(form);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                                // The failure is both logged and shown on the status bar with the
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
                        // Runs after every path, including the early returns, so the combo shows
                        // its own label again instead of the action just chosen.
                        combo.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            int numberOfRows;
            try
            {
                // The "Load" user data source counts matrix loads still to be suppressed. Each
                // suppressed load cancels the event and lowers the count by one. For example, a
                // value of 2 cancels two loads and lets the third through. A non-numeric value
                // throws and is swallowed, so the load proceeds.
                numberOfRows = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (numberOfRows > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (numberOfRows - 1).ToString();
                }
            }
            catch
            {
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // The full reload runs only for a changed value in one of the items listed in
            // validatingControls.
            if (((itemEvent.ItemChanged) && (validatingControls.Contains(itemEvent.ItemUID))))
            {
                IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                try
                {
                    // Freezing covers both the read and the rewrite of the form, and the finally
                    // block unfreezes it even when the refresh fails.
                    form.Freeze(true);
                    (resourceCalendar as UIUDOBean).LoadFromForm(form, true);
                    (resourceCalendar as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            // While the helper's flag is set, the resize event is ignored completely, including
            // the helper's own handling.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The layout resizer runs only on a visible form; the helper above runs either way.
            if (form.Visible)
                formresizer.Resize(ref form);
        }


        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // The check uses the selector's stored form UID rather than the FormUid parameter, and
            // the form type check below makes sure the selection belongs to a resource calendar
            // form.
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                {
                    Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // Only the entry under the lowest key is used, and only when that entry
                        // has at least one column value; its "HldCode" value must be a string.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                            (resourceCalendar as UIUDOBean).LoadFromForm(form);
                            // If CopyHolidays throws, LoadToForm is skipped, so lines added before
                            // the failure never reach the form.
                            CopyHolidays(((string)(data[data.Keys[0]]["HldCode"])), resourceCalendar);
                            (resourceCalendar as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The selector's static state is disposed whatever the outcome, so a later
                        // selection starts from nothing.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of the resource calendar type.
            return ((itemEvent.FormTypeEx == "DORBEFEN_RscCalendar"));
        }

        /// <summary>
        /// Appends one Holidays line per day of every HLD1 period stored for holidayCode. It
        /// returns without changes when the code is empty, the bean is null, or the query finds no
        /// rows.
        /// </summary>
        private void CopyHolidays(String holidayCode, IResourceCalendar udo)
        {
            if (String.IsNullOrEmpty(holidayCode))
            {
                return;
            }

            if (udo == null)
            {
                return;
            }

            try
            {
                // Builds a simple select on HLD1 that returns StrDate, EndDate and Rmrks where
                // HldCode equals the single parameter passed below.
                QueryManager manager = new QueryManager();
                manager.SimpleTableName = "HLD1";
                manager.SetSimpleResultFields(new string[] { "StrDate", "EndDate", "Rmrks" });
                manager.SetSimpleWhereFields(new string[] { "HldCode" });

                // The using block disposes the recordset on every exit, including the early return
                // and any thrown exception.
                using (CTRecordset recordset = manager.ExecuteSimpleParameters("", new object[] { holidayCode }))
                {
                    int numberOfRecords = recordset.RecordCount;
                    if (numberOfRecords == 0)
                        return;
                    // The current line is set to the last existing Holidays line before any line
                    // is added.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < numberOfRecords; i++)
                    {
                        DateTime startDate = recordset.Fields.Item("StrDate").Value;
                        DateTime endDate = recordset.Fields.Item("EndDate").Value;
                        string comment = recordset.Fields.Item("Rmrks").Value;

                        // A one-day period adds a single line.
                        if (startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = comment;

                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.", startDate));
                        }
                        else
                        {
                            List<DateTime> workingDates = new List<DateTime>();
                            // Multi-day periods are expanded inclusively. A period whose end date
                            // is two days after its start date gives three lines, each carrying
                            // the same remark. An end date before the start date adds nothing.
                            for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
                            {
                                workingDates.Add(date);
                            }
                            foreach (var date in workingDates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = comment;

                                // Add must return 1. Any other result aborts the copy with the
                                // date in the message, and lines added earlier stay only in the
                                // bean.
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                            }
                        }

                        // Moves to the next record only after all lines for the current period
                        // have been added.
                        recordset.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a rejected Add, is rethrown with the original exception
                // as the inner exception; OnDataSelectionAfter catches and logs it.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
            }
        }
    }
}
