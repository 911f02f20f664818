/*
 * Handles SAP Business One UI events for the resource calendar form (type DORBEFEN_RscCalendar),
 * which edits working hours, working hour exceptions and holidays in three matrices. Most handlers
 * follow one pattern: they create an empty IResourceCalendar through UdoFactoryClass, fill it from
 * the form with LoadFromForm, change it, and write it back with LoadToForm. Holiday import spans
 * two calls. The combo handler configures and opens the shared DataSelector form.
 * OnDataSelectionAfter then receives the chosen row, copies the dates from HLD1, and disposes the
 * selector. HandleEvent decides which forms reach these handlers at all.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.MasterData;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.SBOObjects;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.PPGoal;
using CylaLia.Core.UI.Tools;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// Registers the handler for the resource calendar form type; HandleEvent applies the same form
    /// type string again per event.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // Only edits to these four items trigger the refresh round trip in OnValidateAfter;
            // changes to any other item skip it.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
            // The resize layout is read once per handler instance, so a missing or malformed XML
            // file makes construction fail, since InitializeFormResizeInfo rethrows.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, not the assembly
                // location, so it only resolves when the working directory is the add-on's install
                // folder.
                string xmlfile = (System.Environment.CurrentDirectory + @"\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(xmlfile);

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region OnFormCloseAfter
        [LogMethod(0)]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Re-enables menu 1283 on the form once it has closed.
                itemEvent.CurrentForm.EnableMenu("1283", true);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnChooseFromListBefore
        [LogMethod(0)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }

        }
        #endregion
        #region OnChooseFromListAfter
        [LogMethod(0)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form_ = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                // Nothing happens in find mode or when the selection is empty, so a search entry
                // in the resource field never writes into the document.
                if (cfl_Event != null && cfl_Event.SelectedObjects != null && cfl_Event.SelectedObjects.Rows.Count > 0 && form_.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    if (cfl_Event.ChooseFromListUID == "CFL_ResourceCode")
                    {
                        // The whole form is loaded into the UDO first, so writing it back keeps
                        // every other field and matrix and changes only the resource code.
                        IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendarUDO);
                        (udo as UIUDOBean).LoadFromForm(form_);
                        // Only the first selected row's U_RscCode is used, even if the list
                        // allowed several rows.
                        udo.U_ResourceCode = cfl_Event.SelectedObjects.GetValue("U_RscCode", 0); ;
                        (udo as UIUDOBean).LoadToForm(form_);
                        // Switching to update mode marks an existing record as changed. In add
                        // mode the form stays in add mode, so the new record is still created
                        // rather than updated.
                        if (form_.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form_.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnItemPressedBefore
        [LogMethod(0)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The code link is handled by opening the resource master data form directly,
                // keyed by the resource table code read from the form.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendarUDO);
                    (udo as UIUDOBean).LoadFromForm(oForm);

                    if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.Resource, false);
                    }

                    // Bubbling is cancelled for every press on CodeLnk, even when the code is
                    // empty, so the default link behaviour never runs for this item.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                // Errors here are logged and shown rather than rethrown, so a failed link press
                // does not propagate to the event dispatcher.
                ExceptionHandler.RegisterError(err.Message, true, err);
            }
        }
        #endregion
        #region OnItemPressedAfter
        [LogMethod(0)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Tab presses are resolved after the click has been processed; items that are not
                // one of the three tabs fall through SwitchFolder unchanged.
                SwitchFolder(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnComboSelectAfter
        [LogMethod(0)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The button combo's entry values ("CH", "RE", "CW") select the action;
                // ItemChanged guards against re-selecting without a change.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    var btn = (oForm.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo);
                    try
                    {
                         // Import holidays from holidays list
                        if (btn.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendarUDO);
                                DataSelectorForm.FormUid = FormUID;
                                // MSSQL takes bare identifiers while other database types get
                                // double-quoted ones. The leading empty column is hidden by the
                                // zero width set below.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == DatabaseType.MSSQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new[] { "", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                                DataSelectorForm.GridWidths = new[] { 0, 375 };
                                // Opening the selector only starts the import. The chosen holiday
                                // list arrives later in OnDataSelectionAfter, which finds this
                                // form through the FormUid stored above.
                                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                        }
                        // Remove working hours exceptions dated before the company date
                        else if (btn.Selected.Value.Trim() == "RE")
                        {
                            IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendarUDO);                                       

                            (udo as UIUDOBean).LoadFromForm(oForm);

                            // Iterating from the last row to the first means deleting row i never
                            // shifts the rows still to be visited. For example, with three rows,
                            // deleting row 2 leaves rows 0 and 1 at their positions.
                            for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {                   
                                udo.WorkingHoursExceptions.SetCurrentLine(i);
                                var eDate = udo.WorkingHoursExceptions.U_Date;

                                // Only the date part of the exception is compared, so an exception
                                // dated on the company date itself is kept.
                                if (eDate.Date < ConnectionHolder.GetCompanyDate(""))
                                {                          
                                    udo.WorkingHoursExceptions.DelRowAtPos(i);                           
                                }
                            }

                            (udo as UIUDOBean).LoadToForm(oForm);                            
                        } 
                        // Replicate working hours exceptions from the selected date
                        else if (btn.Selected.Value.Trim() == "CW")
                        {
                            // check date validity
                            DateTime fromDate;
                            try
                            {
                                // The user data source value is expected as yyyyMMdd. Inserting at
                                // index 6 before index 4 keeps the second index valid, turning the
                                // value into yyyy-MM-dd for DateTime.Parse. A shorter or
                                // non-numeric value makes Insert or Parse throw, which the catch
                                // below reports as an invalid date.
                                fromDate = DateTime.Parse(oForm.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                // Min and max values are rejected explicitly as well, so either
                                // bound counts as no usable date.
                                if (fromDate == DateTime.MinValue || fromDate == DateTime.MaxValue)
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
                                // load data from form
                                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendarUDO);
                                (udo as UIUDOBean).LoadFromForm(oForm);

                                // replicate working hours exceptions from seleted date
                                new WorkingDaysExceptionsReplicator(udo, fromDate).Replicate(udo);

                                // load data to form
                                (udo as UIUDOBean).LoadToForm(oForm);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                                // The failure is both logged and shown on the status bar with the
                                // exception text, and the form keeps its previous data because
                                // LoadToForm was not reached.
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true,ex);
                    }
                    finally
                    {
                        // Runs on success, failure and early return from the date checks, so the
                        // button combo always shows its fixed translated caption again.
                        btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnMatrixLoadBefore
        [LogMethod(0)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                int recordCount;

                try
                {
                    // The "Load" user data source acts as a countdown of matrix loads to suppress.
                    // With a value of "2", the first two load events are cancelled and the counter
                    // drops to 1 and then 0; the third load proceeds normally.
                    recordCount = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (recordCount > 0)
                    {
                        base.SetBubbleEvent(false);
                        // The decremented value is written back as a string because user data
                        // sources hold text.
                        oForm.DataSources.UserDataSources.Item("Load").Value = (recordCount - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnValidateAfter
        [LogMethod(0)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                // ItemChanged keeps a validate without an edit from reloading the form.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendarUDO);
                    try
                    {
                        // Freezing hides the intermediate redraw while the UDO is reloaded from
                        // the form and pushed back. The finally block unfreezes the form even when
                        // the refresh fails, since a frozen form would stop repainting.
                        oForm.Freeze(true);
                        (udo as UIUDOBean).LoadFromForm(oForm, true);
                        (udo as UIUDOBean).LoadToFormAfterLoad(oForm);
                    }
                    catch (Exception err)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", err.Message);
                        ExceptionHandler.RegisterError(err.Message, true, err);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormLoadAfter
        [LogMethod(0)]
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
        #endregion
        #region OnFormResizeAfter
        [LogMethod(0)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // The helper can suppress resize handling, for example while it adjusts the form
                // itself. Returning early also skips the layout pass below.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The layout is recalculated only for visible forms.
                if (form.Visible)
                    formresizer.Resize(ref form);
               
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnDataSelectionAfter
        [LogMethod(0)]
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // An empty holder FormUid means no selection is pending from this handler's
                // request, so the callback is ignored.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                    {
                        var form = ConnectionHolder.Application.Forms.Item(FormUid);
                        try
                        {
                            form.Freeze(true);

                            // Only the first selected entry is copied. The guard skips both an
                            // empty selection and an entry with no columns, and the selector is
                            // still disposed in finally.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendarUDO);
                                (udo as UIUDOBean).LoadFromForm(form);
                                CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                                (udo as UIUDOBean).LoadToForm(form);
                            }
                        }
                        catch (Exception err)
                        {
                            ExceptionHandler.RegisterError(err.Message, true,err);
                        }
                        finally
                        {
                            // The selector and its holder are disposed after every handled
                            // selection, success or error, so the next import starts from a fresh
                            // selector state.
                            form.Freeze(false);
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends one Holidays row per calendar day of every HLD1 period stored for the given
        /// holiday code. A null or empty code, or a null UDO, leaves the calendar unchanged.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;
            if (udo == null)
                return;
            try
            {
                QueryManager resultQuery = new QueryManager();
                // HLD1 is queried for StrDate, EndDate and Rmrks, filtered by HldCode, with
                // holidayCode bound as the single parameter.
                resultQuery.SimpleTableName = "HLD1";
                resultQuery.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                resultQuery.SetSimpleWhereFields("HldCode");               

                using (var res = resultQuery.ExecuteSimpleParameters("", holidayCode))
                {
                    int recCount = res.RecordCount;
                    // An unknown holiday code or a code with no periods returns without touching
                    // the Holidays rows.
                    if (recCount == 0)
                        return;
                    // Positioning on the last existing line makes the rows appended by Add()
                    // follow what the user already entered.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    for (int i = 0; i < recCount; i++)
                    {
                        DateTime dtFrom = res.Fields.Item("StrDate").Value;
                        DateTime dtTo = res.Fields.Item("EndDate").Value;
                        string remarks = res.Fields.Item("Rmrks").Value;
                        // A single-day period adds exactly one row. Wider periods go through the
                        // loop below, which includes both end dates.
                        if (dtFrom == dtTo)
                        {
                            udo.Holidays.U_Date = dtFrom;
                            udo.Holidays.U_Remarks = remarks;
                            // Add() returning anything other than 1 aborts the whole copy. Rows
                            // already appended stay in the UDO, but the caller never writes them
                            // back to the form because LoadToForm is skipped.
                            if (udo.Holidays.Add() != 1)
                                throw new Exception(String.Format("{0} holiday could not be added.", dtFrom));
                        }
                        else
                        {
                            List<DateTime> dates = new List<DateTime>();

                            // Building the list first expands, for example, a period from day 10
                            // to day 12 into three dates: 10, 11 and 12. If EndDate is earlier
                            // than StrDate the list stays empty and nothing is added.
                            for (DateTime dt = dtFrom; dt <= dtTo; dt = dt.AddDays(1))
                                dates.Add(dt);

                            foreach (var dt in dates)
                            {
                                udo.Holidays.U_Date = dt;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(String.Format("{0} holiday could not be added.", dt));
                            }
                        }
                        
                        // Advancing the recordset at the end of each pass is what moves the next
                        // period into the Fields values read above.
                        res.MoveNext();
                    }
                }
            }
            catch (Exception err)
            {
                // The wrapper keeps the original exception as the inner exception, and
                // OnDataSelectionAfter logs it.
                throw new Exception(String.Format("An unexpected error occurred while the list of holidays was copying: {0}", err.Message), err);
            }
        }

        #endregion
        #region SwitchFolder
        /// <summary>
        /// Maps each tab to a pane level and to the matrix that form settings apply to: WrkHrsTab
        /// is pane 1, WrkHExTab is pane 2 and HolidsTab is pane 3. Freezing around the switch
        /// avoids a partial redraw.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "WrkHrsMtx";
                    oForm.PaneLevel = 1;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "WrkHExMtx";
                    oForm.PaneLevel = 2;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "HolidsMtx";
                    oForm.PaneLevel = 3;
                    oForm.Freeze(false);
                }
            }
            catch (Exception err)
            {
                // Errors are logged and displayed instead of rethrown, so a failed tab switch does
                // not interrupt OnItemPressedAfter.
                ExceptionHandler.RegisterError(err.Message, true,err);
            }
        }
        #endregion
        #region HandleEvent
        [LogMethod(0)]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {                
                // Only events from resource calendar forms are claimed, which keeps every handler
                // above from running on other form types.
                return (itemEvent.FormTypeEx == "DORBEFEN_RscCalendar");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
    }

       
}
