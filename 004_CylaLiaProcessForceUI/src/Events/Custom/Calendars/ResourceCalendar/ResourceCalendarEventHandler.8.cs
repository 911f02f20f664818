/*
 * Handles the user-interface events of the resource calendar form, and HandleEvent claims only
 * that form type. Most handlers follow the same pattern: load the form into a new resource
 * calendar object, change it, then write it back to the form. Copying holidays takes two steps.
 * The "CH" combo choice fills the shared static DataSelectorForm settings and opens the selector.
 * Later, OnDataSelectionAfter receives the chosen holiday code, expands its HLD1 date ranges into
 * holiday rows, and disposes the selector state. Other handlers switch tab panes, replicate or
 * prune working-hour exceptions, throttle matrix loads, and keep the layout in step with resizes.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourceCalendarForm;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Consulted at the start of every resize; when its DisableEventAfterResize flag is set,
        /// the resize handler does nothing.
        /// </summary>
        private FormRestoreAdjustHelper formRestoreAdjHelper;
        public ResourceCalendarEventHandler()
        {
            // Item UIDs whose changed values trigger a full reload in OnValidateAfter; changes to
            // any other item are ignored there.
            this.validatingControls = new List<string>();
            this.validatingControls.Add("CodeTbx");
            this.validatingControls.Add("WrkHrsMtx");
            this.validatingControls.Add("WrkHExMtx");
            this.validatingControls.Add("HolidsMtx");
            // Must run in the constructor so that formresizer exists before the first resize event
            // reaches OnFormResizeAfter.
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so the resizer
            // depends on the directory the application was started from.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");

        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Re-enables the menu entry with this UID once the form has closed.
                itemEvent.CurrentForm.EnableMenu("1283", true);
            }
            catch (Exception e)
            {
                throw;
            }

        }



        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Puts the resource chosen from the "CFL_ResourceCode" list into the calendar, except in
        /// find mode, where the selection is left to the form's own search handling.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form itemForm = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent cfle = itemEvent.CFL_Event;

                // Does nothing unless the event carries at least one selected row, because the
                // code below reads row 0.
                if (cfle != null && cfle.SelectedObjects != null && cfle.SelectedObjects.Rows.Count > 0)
                {
                    if (itemForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        if (cfle.ChooseFromListUID == "CFL_ResourceCode")
                        {
                            // The whole form is loaded first, so writing it back after changing
                            // only U_ResourceCode keeps every other field as the user left it.
                            IResourceCalendar udo = (IResourceCalendar)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar);
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(itemForm);
                            udo.U_ResourceCode = cfle.SelectedObjects.GetValue("U_RscCode", 0);
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(itemForm);
                            // A changed record outside add mode has to be flagged as updated, or
                            // the form would not offer to save the new resource code.
                            if (itemForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                itemForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }


        }

        /// <summary>
        /// A press on "CodeLnk" opens the linked resource record instead of following the default
        /// link behaviour.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    SAPbouiCOM.Form itemForm = itemEvent.CurrentForm;
                    IResourceCalendar udo = (IResourceCalendar)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(itemForm);
                    // With no resource code on the form, nothing opens, but the press is still
                    // cancelled below.
                    if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource, false);
                    }
                    // Cancels the default handling of the link press in every case, including when
                    // no form was opened.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Errors are recorded and shown instead of rethrown, so a failure to open the
                // resource form does not break the event chain.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The item UID decides what happens: only the three tab items do anything in
            // SwitchFolder.
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The "YouCanBtn" button combo acts as an action menu. Its trimmed selected value
                // chooses the action: "CH" copies holidays, "RE" removes past exceptions, and "CW"
                // replicates working-day exceptions.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    SAPbouiCOM.Form itemForm = itemEvent.CurrentForm;
                    var item_YouCanBtn = itemForm.Items.Item("YouCanBtn");
                    var itemSpe = (SAPbouiCOM.ButtonCombo)item_YouCanBtn.Specific;
                    try
                    {
                        if (itemSpe.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                IResourceCalendar udo = (IResourceCalendar)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar);
                                // These static properties are shared state that the DataSelector
                                // form reads when it loads, so they must all be set before
                                // Dispatch is called. The chosen row comes back through
                                // OnDataSelectionAfter.
                                DataSelectorForm.FormUid = (string)FormUID;

                                // Only the identifier quoting differs between the two queries:
                                // database types other than MSSQL get double-quoted names.
                                if (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL)
                                    DataSelectorForm.DataTable = "SELECT '' AS Empty, HldCode FROM OHLD";
                                else
                                    DataSelectorForm.DataTable = "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                                DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[2] { "", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                                // The placeholder first column has zero width, so only the holiday
                                // code column is visible.
                                DataSelectorForm.GridWidths = new int[2] { 0, 375 };
                                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                            }
                            catch (Exception ex)
                            {
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                        }
                        else if (itemSpe.Selected.Value.Trim() == "RE")
                        {
                            IResourceCalendar udo = (IResourceCalendar)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar);
                            ((UIUDOBean)udo).LoadFromForm(itemForm);

                            // Walks backwards so that deleting a row does not shift the indexes of
                            // rows still to be visited. Every exception dated before the company
                            // date is removed; rows dated on or after it stay.
                            for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                udo.WorkingHoursExceptions.SetCurrentLine(i);
                                if (udo.WorkingHoursExceptions.U_Date.Date < CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(""))
                                    udo.WorkingHoursExceptions.DelRowAtPos(i);
                            }

                            ((UIUDOBean)udo).LoadToForm(itemForm);
                        }

                        else if (itemSpe.Selected.Value.Trim() == "CW")
                        {
                            try
                            {
                                // Turns an eight-character yyyyMMdd value into yyyy-MM-dd.
                                // Inserting at position 6 first leaves position 4 unchanged, so
                                // both dashes land in the right place. A value that cannot be
                                // parsed falls into the catch below, which shows the same error.
                                DateTime untilDate = DateTime.Parse(itemForm.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                // The extreme DateTime values are rejected as well, so replication
                                // only runs with a real end date.
                                if (untilDate == DateTime.MinValue || untilDate == DateTime.MaxValue)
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
                                IResourceCalendar udo = (IResourceCalendar)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar);
                                DateTime untilDate = DateTime.Parse(itemForm.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                ((UIUDOBean)udo).LoadFromForm(itemForm);
                                // The replicator is given the loaded calendar and the end date;
                                // the result is written back to the form only if Replicate
                                // completes without throwing.
                                WorkingDaysExceptionsReplicator replicator = new WorkingDaysExceptionsReplicator(udo, untilDate);
                                replicator.Replicate(udo);
                                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(itemForm);
                            }
                            catch (Exception ex)
                            {
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                                // Besides recording the error, shows it on the status bar together
                                // with the exception's message.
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
                        // Runs after every branch, including early returns and errors, so the
                        // combo always shows its label again instead of the last chosen action.
                        itemSpe.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }



        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown. While it is above zero, each matrix
        /// load is cancelled and the counter drops by one. A value of 2, for example, blocks two
        /// loads and lets the third through. A missing or non-numeric value is swallowed, and the
        /// load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form itemForm = itemEvent.CurrentForm;
                //load times until sbo will be laoded
                try
                {
                    int _matrixLoadingTry = Convert.ToInt32(itemForm.DataSources.UserDataSources.Item("Load").Value);
                    if (_matrixLoadingTry > 0)
                    {
                        this.SetBubbleEvent(false);
                        itemForm.DataSources.UserDataSources.Item("Load").Value = (--_matrixLoadingTry).ToString();
                    }
                }
                catch { }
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
                SAPbouiCOM.Form itemForm = itemEvent.CurrentForm;
                // Runs only for a changed value in one of the controls listed in the constructor.
                if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
                {
                    CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo = (CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar);

                    try
                    {
                        // Freezing stops the form from redrawing during the reload. The finally
                        // block unfreezes it even when loading fails.
                        itemForm.Freeze(true);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(itemForm, validateFieldsOnlyFromGridAndFormID: true);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormAfterLoad(itemForm);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        itemForm.Freeze(false);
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
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The helper's flag can suppress this handler entirely, so neither the helper nor
                // the resizer runs for that resize.
                if (this.formRestoreAdjHelper.DisableEventAfterResize) return;
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                this.formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);
                // Resize info is applied only to a visible form. The restore helper above still
                // runs for hidden forms.
                if (oForm.Visible)
                    this.formresizer.Resize(ref oForm);
            }
            catch (Exception e)
            {
                throw;
            }




        }

        /// <summary>
        /// Receives the DataSelector result started by the "CH" combo action, and acts only when
        /// selector state exists and the event's form is a resource calendar.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {

            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
            {
                SAPbouiCOM.Form itemForm = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    itemForm.Freeze(true);

                    // Only the first selected row is used. Its "HldCode" value chooses the holiday
                    // set to copy. An empty selection leaves the form untouched.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IResourceCalendar udo = (IResourceCalendar)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceCalendar);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(itemForm);
                        CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(itemForm);
                    }
                }

                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    itemForm.Freeze(false);
                    // The selector's static state is disposed in every case, so the next selection
                    // starts with fresh settings.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Routes to this handler only the events whose form type matches the one named in
                // the class attribute.
                return (itemEvent.FormTypeEx == "DORBEFEN_RscCalendar");
            }
            catch (Exception e)
            {
                throw;
            }

        }
        /// <summary>
        /// Adds one holiday row for each day covered by the HLD1 ranges of the given holiday code.
        /// A null udo or an empty code returns without changes, and any failure is rethrown wrapped
        /// with a copying message.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;
            if (udo == null)
                return;
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qm.SetSimpleWhereFields("HldCode");
                // The parameter list passes the holiday code to the single where field, HldCode.
                using (var recordSet = qm.ExecuteSimpleParameters("", holidayCode))
                {
                    int recordsCount = recordSet.RecordCount;

                    // With no matching ranges, the calendar is left unchanged.
                    if (recordsCount == 0)
                        return;
                    // Positions the collection on its last existing line before Add is called for
                    // the new rows.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < recordsCount; i++)
                    {
                        DateTime sDate = (DateTime)recordSet.Fields.Item("StrDate").Value;
                        DateTime eDate = (DateTime)recordSet.Fields.Item("EndDate").Value;
                        string remarks = (string)recordSet.Fields.Item("Rmrks").Value;
                        // A one-day range adds a single row. A longer range adds one row per day,
                        // ends included. A range ending two days after it starts, for example,
                        // adds three rows, all with the same remarks.
                        if (sDate == eDate)
                        {
                            udo.Holidays.U_Date = sDate;
                            udo.Holidays.U_Remarks = remarks;
                            // Add must return 1. Any other result stops the copy with an exception
                            // naming the date.
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(string.Format("{0} holiday could not be added.", sDate));
                            }
                        }
                        else
                        {
                            List<DateTime> dates = new List<DateTime>();
                            for (var dt = sDate; dt <= eDate; dt = dt.AddDays(1))
                            {
                                dates.Add(dt);
                            }
                            foreach (DateTime date in dates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                                }
                            }
                        }
                        // Moves to the next HLD1 range. Without this step, every pass of the loop
                        // would read the same record.
                        recordSet.MoveNext();
                    }
                }
            }
            catch (Exception E)
            {
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", E.Message), E);
            }

        }

        /// <summary>
        /// Maps each tab to its matrix and pane level: working hours to pane 1, exceptions to pane
        /// 2 and holidays to pane 3. Pointing form settings at the tab's matrix lets the user
        /// adjust the grid that is visible. The form is frozen while both settings change.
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
            catch (Exception E)
            {
                // Failures are recorded and shown rather than rethrown, so a tab switch error does
                // not break the item-pressed event.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
            }
        }



    }

}
