/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_RscCalendar", a resource
 * calendar with working hours, working-hour exceptions and holidays. Most handlers follow one
 * round trip: create an empty IResourceCalendar with UdoFactoryClass, fill it from the form with
 * LoadFromForm, change it, then write it back with LoadToForm. The "YouCanBtn" button combo starts
 * one of three actions. One opens a holiday-code data selector, one removes exceptions dated
 * before the company date, and one replicates working-day exceptions up to a "TillDate" value. A
 * holiday code picked in the selector comes back through OnDataSelectionAfter, which expands its
 * HLD1 date ranges into one holiday row per day. Tab clicks switch panes, and resize events go
 * through formRestoreAdjHelper and formresizer.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using System;

    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Item UIDs whose changed value makes OnValidateAfter reload the whole form through the
        /// calendar object; validations of any other item are ignored.
        /// </summary>
        List<string> validatingControls;
        #region Constructor
        /// <summary>
        /// Fills the validating list, loads the resize layout and creates the restore helper; if
        /// the layout cannot be loaded the exception propagates and the handler is not constructed.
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
                // The layout XML path is built from the process's current working directory, so it
                // only resolves when the add-on runs with its install folder as working directory.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
            }
            catch (Exception exc)
            {

                throw;
            }
        }
        #endregion


        #region HandleEvent
        /// <summary>
        /// Re-enables menu "1283" on the form that raised the close event.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.EnableMenu("1283", true);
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

        /// <summary>
        /// Reacts only to the "CFL_ResourceCode" list, only when at least one row was chosen and
        /// only outside find mode. It writes the first chosen row's U_RscCode into the calendar
        /// through a full form round trip.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent pCFL;
                pCFL = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                if (pCFL != null && pCFL.SelectedObjects != null)
                {
                    if (pCFL.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE)
                    {
                        if (pCFL.ChooseFromListUID == "CFL_ResourceCode")
                        {
                            // A fresh object is loaded from the form first, so every other field
                            // already on the form is preserved when the data is written back.
                            IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.RscCalendar);
                            (udo as UIUDOBean).LoadFromForm(form);
                            udo.U_ResourceCode = pCFL.SelectedObjects.GetValue("U_RscCode", 0);
                            (udo as UIUDOBean).LoadToForm(form);

                            // Marks the form as changed so the new resource code can be saved,
                            // while add mode is kept so a new record is still added rather than
                            // updated.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {


                throw;
            }
        }

        /// <summary>
        /// A press on the "CodeLnk" link opens master data form "DORBEFEN_12" for the resource code
        /// held in DS_ResourceTableCode. Errors are registered here rather than rethrown.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    var form = itemEvent.CurrentForm;
                    IResourceCalendar udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.RscCalendar);
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode, API.Core.ObjectTypes.RscCode);
                    }
                    // The default link behaviour is cancelled even when the code is empty and
                    // nothing was opened.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Every after-press event is passed on, and SwitchFolder itself ignores items that
                // are not one of the three tabs.
                SwitchFolder(itemEvent);
            }
            catch (Exception exc)
            {


                throw;
            }
        }
        /// <summary>
        /// Runs one of three actions, chosen by the trimmed value selected in "YouCanBtn": "CH",
        /// "RE" or "CW". The finally block restores the combo caption after every branch, including
        /// the early returns in the "CW" branch, because return inside try still runs finally.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    var combo = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                    try
                    {
                        if (combo.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                IResourceCalendar udoRC = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCalendar);
                                // These static settings configure the shared data selector, and
                                // FormUid tells it which form receives the selection later in
                                // OnDataSelectionAfter.
                                DataSelectorForm.FormUid = FormUID;
                                // MSSQL gets plain identifiers, and every other database type gets
                                // double-quoted identifiers.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == Core.Connection.DatabaseType.MSSQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : @"SELECT '' AS ""Empty"", ""HldCode"" FROM OHLD";
                                DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[] { "", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                                // The "Empty" column gets width 0 so only the holiday code column,
                                // 375 wide, is visible.
                                DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                // Opening the selector returns at once, and the chosen holiday
                                // code arrives afterwards through OnDataSelectionAfter.
                                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                            }
                            catch (Exception exc)
                            {
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                            }
                        }
                        else if (combo.Selected.Value.Trim() == "RE")
                        {
                            IResourceCalendar rscCal = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCalendar);
                            (rscCal as UIUDOBean).LoadFromForm(form);
                            // Iterates from the last row down so deleting row i never shifts rows
                            // not yet visited. For example, with three rows it checks index 2,
                            // then 1, then 0.
                            for (int i = rscCal.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                rscCal.WorkingHoursExceptions.SetCurrentLine(i);
                                var date = rscCal.WorkingHoursExceptions.U_Date;
                                // Only the date part is compared, so an exception dated on the
                                // company date itself is kept.
                                if (date.Date < ConnectionHolder.GetCompanyDate())
                                {
                                    rscCal.WorkingHoursExceptions.DelRowAtPos(i);
                                }
                            }
                            (rscCal as UIUDOBean).LoadToForm(form);
                        }
                        else if (combo.Selected.Value.Trim() == "CW")
                        {
                            DateTime tillDate;
                            try
                            {
                                // ValueEx is taken to be an eight-digit yyyyMMdd string. The dash
                                // is inserted at position 6 first so that position 4 still points
                                // between year and month, giving yyyy-MM-dd for DateTime.Parse.
                                tillDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                // A parse failure and a boundary value both show the same error
                                // and stop the action without changing the form.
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
                                IResourceCalendar rscCal = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCalendar);
                                (rscCal as UIUDOBean).LoadFromForm(form);

                                // The replicator receives the calendar and the end date, then
                                // Replicate changes the same calendar object, which is written
                                // back to the form. A failure is registered and also shown on the
                                // status bar with its message.
                                WorkingDaysExceptionsReplicator replicator = new WorkingDaysExceptionsReplicator(rscCal, tillDate);
                                replicator.Replicate(rscCal);

                                (rscCal as UIUDOBean).LoadToForm(form);
                            }
                            catch (Exception exc)
                            {
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", exc.Message);
                            }

                        }
                    }
                    catch (Exception exc)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        combo.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// The "Load" user data source works as a counter of matrix loads to suppress. While it is
        /// positive, each load is cancelled and the counter drops by one, so a value of 2 cancels
        /// the next two loads. A missing or non-numeric value throws, the exception is swallowed
        /// and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    int loadMatrix = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadMatrix > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadMatrix - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception exc)
            {


                throw;
            }

        }
        #endregion

        /// <summary>
        /// Only a changed value in one of the validating controls triggers a refresh. The form is
        /// read with LoadFromForm(form, true) and written back with LoadToFormAfterLoad.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCalendar);

                    try
                    {
                        // Freezing stops repainting during the round trip, and the finally block
                        // unfreezes the form even when the refresh fails. Failures are shown and
                        // registered rather than rethrown.
                        form.Freeze(true);
                        (udo as UIUDOBean).LoadFromForm(form, true);
                        (udo as UIUDOBean).LoadToFormAfterLoad(form);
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
            catch (Exception ex)
            {

                throw;
            }
        }

        #region Form Resize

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

        /// <summary>
        /// The restore helper can switch off resize handling, otherwise it runs before the layout
        /// resizer. The layout resizer is applied only while the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (formRestoreAdjHelper.DisableEventAfterResize) return;

                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                {
                    this.formresizer.Resize(ref form);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #endregion

        #region DataSelectors
        /// <summary>
        /// Handles the selection only when DataSelectorHolder has a form UID and that form is a
        /// resource calendar. Only the first row of data, the one under the lowest key, is used,
        /// and its "HldCode" value is read.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                    {
                        SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                        try
                        {
                            form.Freeze(true);
                            // An empty selection leaves the form untouched, but the selector and
                            // holder are still disposed in the finally block.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                var udo = (IResourceCalendar)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCalendar);
                                (udo as UIUDOBean).LoadFromForm(form);
                                CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                                (udo as UIUDOBean).LoadToForm(form);
                            }
                        }
                        catch (Exception exc)
                        {
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }
                        finally
                        {
                            form.Freeze(false);
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Claims every item event from forms of type "DORBEFEN_RscCalendar" and no others.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
            }
            catch (Exception exc)
            {


                throw;
            }
        }

        /// <summary>
        /// Appends one holiday row per day for every HLD1 period of the given holiday code. An
        /// empty code, a null calendar or a code with no periods leaves the calendar unchanged.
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
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qm.SetSimpleWhereFields("HldCode");

                // Selects StrDate, EndDate and Rmrks from HLD1, filtered by HldCode, and the using
                // block disposes the record set even on the early return.
                using (var rs = qm.ExecuteSimpleParameters(string.Empty, holidayCode))
                {
                    var count = rs.RecordCount;
                    if (count == 0)
                    {
                        return;
                    }
                    // Moves to the last existing holiday line before any rows are added.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    for (int i = 0; i < count; i++)
                    {
                        DateTime startDate = ((dynamic)rs.Fields.Item("StrDate").Value);
                        DateTime endDate = ((dynamic)rs.Fields.Item("EndDate").Value);
                        string description = ((dynamic)rs.Fields.Item("Rmrks").Value);
                        // A one-day period adds a single row, and a longer period is expanded
                        // inclusively. For example, a period from the 1st to the 3rd of a month
                        // adds three rows with the same remarks. An end date before the start date
                        // adds nothing.
                        if (startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = description;

                            // Add must return 1. Any other result aborts the copy with an
                            // exception naming the date, and rows added before that stay in the
                            // object.
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception($"{startDate} holiday could not be added.");
                            }
                        }
                        else
                        {

                            List<DateTime> dates = new List<DateTime>();
                            for (DateTime dt = startDate; dt <= endDate; dt = dt.AddDays(1))
                            {
                                dates.Add(dt);
                            }
                            foreach (var date in dates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = description;

                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception($"{date} holiday could not be added.");
                                }
                            }
                        }
                        // Advances to the next period, and without this each pass of the loop
                        // would reread the first record.
                        rs.MoveNext();
                    }
                }



            }
            catch (Exception ex)
            {
                // Every failure is wrapped with its original message and inner exception, and
                // OnDataSelectionAfter registers the wrapped exception.
                throw new Exception($"An unexpected error occurred while the list of holidays was copying: {ex.Message}", ex);
            }
        }
        /// <summary>
        /// Each of the three tab items selects its matrix for the form settings and shows pane 1, 2
        /// or 3. Any other item changes nothing, and errors are registered rather than rethrown.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                //Working Hours, Working Hours Exceptions, Holidays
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
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
    }
}
