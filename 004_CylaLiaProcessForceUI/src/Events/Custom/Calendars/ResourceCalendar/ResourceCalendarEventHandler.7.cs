/*
 * Handles UI events for the resource calendar form, whose form type is "DORBEFEN_RscCalendar".
 * Most handlers follow the same round trip: create an IResourceCalendar through UdoFactoryClass,
 * fill it from the form with LoadFromForm, change it, and write it back with LoadToForm. The
 * "YouCanBtn" button combo runs one of three actions: pick a holiday set, drop past working-hour
 * exceptions, or replicate working-day exceptions up to a chosen date. Picking a holiday set is
 * split across two events: the selector is opened here, and its result returns through
 * OnDataSelectionAfter into CopyHolidays. Validation, resize and tab-click handlers keep the form
 * data and layout in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Support;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.Production.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.Production.ProductionOrder.Details;
using CylaLia.ProcessForce.API.Core.Logic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.Mapping.Enums;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarEventHandler : ApplicationItemEvent
    {
        public ResourceCalendarEventHandler()
        {
            // These item UIDs are the only ones whose changed value makes OnValidateAfter rebuild
            // the whole form from the calendar object.
            validatingControls = new List<string>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");

            // Resize info is loaded from XML before the restore helper is created, and any failure
            // propagates out of the constructor.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from Environment.CurrentDirectory and not from the assembly
                // location, so the layout file is found only when the process runs from the
                // expected working directory.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.EnableMenu("1283", true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var currentForm = itemEvent.CurrentForm;
                var oCFLEvento = itemEvent.CFL_Event;
                // The handler acts only when the list returned at least one row and the form is
                // not in find mode, so searching never writes a value into the calendar or changes
                // the form mode.
                if (oCFLEvento != null && oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0 && currentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_ResourceCode")
                    {
                        IResourceCalendar oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCAL);
                        (oUDO as UIUDOBean).LoadFromForm(currentForm);
                        // Only row 0 of the selection is read, so if several rows are chosen the
                        // rest are ignored.
                        oUDO.U_ResourceCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0);
                        (oUDO as UIUDOBean).LoadToForm(currentForm);
                        // A change to an existing record switches the form to update mode, while
                        // add mode is kept so that a new record is still added and not updated.
                        if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                            currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clicking the link opens master data form "DORBEFEN_12" for the calendar's
                // resource table code, and only when that code is non-empty.
                if (itemEvent.ItemUID == "CodeLnk")
                {
                    var currentForm = itemEvent.CurrentForm;
                    IResourceCalendar UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCAL);
                    (UDO as UIUDOBean).LoadFromForm(currentForm);
                    if (!string.IsNullOrEmpty(UDO.DS_ResourceTableCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", UDO.DS_ResourceTableCode, ObjectTypes.DORBEFEN_ORSC, false);
                    }
                    // Bubbling is cancelled for this item even when the code is empty, so the
                    // default link behaviour never runs.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Unlike most handlers here, errors are registered and not rethrown.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                #region swith folder 
                SwitchFolder(itemEvent);

                #endregion

            }
            catch (Exception)
            {
                throw;
            }
            
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged is true only when a new entry was picked; the finally block below
                // resets the caption so the combo keeps acting like a menu button.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    var comboButton = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                    try
                    {
                        switch (comboButton.Selected.Value.Trim())
                        {
                            case "CH":
                                try
                                {
                                    IResourceCalendar UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCAL);
                                    // DataSelectorForm is configured through static properties, so
                                    // every setting is assigned immediately before the selector is
                                    // dispatched.
                                    DataSelectorForm.FormUid = FormUID;
                                    // The MS SQL 2005 branch uses bare identifiers and the other
                                    // branch uses double-quoted ones. The empty first column has
                                    // width 0 so it stays hidden, and the HldCode column is the
                                    // value read back in OnDataSelectionAfter.
                                    DataSelectorForm.DataTable = ConnectionHolder.DbType == DatabaseType.MsSql2005 ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                                    DataSelectorForm.GridCaptions = new string[] { "", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                                    DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                    // This only opens the selector; the chosen holiday code is
                                    // handled later in OnDataSelectionAfter.
                                    FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                                }
                                break;
                            case "RE":
                                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCAL);
                                (udo as UIUDOBean).LoadFromForm(form);
                                // Rows are visited from last to first because DelRowAtPos shifts
                                // later rows down. With three rows the indices are 2, 1 and 0, and
                                // deleting row 1 does not move row 0, which is still to be
                                // checked.
                                for (var i = (udo.WorkingHoursExceptions.Count - 1); i >= 0; i--)
                                {
                                    udo.WorkingHoursExceptions.SetCurrentLine(i);
                                    var curDate = udo.WorkingHoursExceptions.U_Date;
                                    // Only the date parts are compared, so an exception dated on
                                    // the company date itself is kept and only earlier ones are
                                    // removed.
                                    if (curDate.Date < ConnectionHolder.GetCompanyDate(""))
                                    {
                                        udo.WorkingHoursExceptions.DelRowAtPos(i);
                                    }
                                }
                                (udo as UIUDOBean).LoadToForm(form);
                                break;
                            case "CW":
                                DateTime tillDate;
                                try
                                {
                                    // TillDate is held as yyyyMMdd. The dash at index 6 is
                                    // inserted first so that the index-4 insert still lands in the
                                    // right place: "yyyyMMdd" becomes "yyyyMM-dd" and then
                                    // "yyyy-MM-dd", which DateTime.Parse accepts.
                                    tillDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                    // Both extreme values count as no usable date. The return here
                                    // and the one in the catch block still run the outer finally,
                                    // so the combo caption is reset.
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
                                    IResourceCalendar oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCAL);
                                    (oUDO as UIUDOBean).LoadFromForm(form);
                                    // The replicator receives the loaded calendar in its
                                    // constructor and again in Replicate. Its result reaches the
                                    // form only through the LoadToForm call that follows.
                                    new WorkingDaysExceptionsReplicator(oUDO, tillDate).Replicate(oUDO);
                                    (oUDO as UIUDOBean).LoadToForm(form);
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                                    // The failure is both logged and shown to the user, and the
                                    // switch then ends normally.
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        comboButton.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                Int32 matrixesLeft;
                try
                {
                    // The "Load" user data source counts the matrix loads still to suppress. A
                    // value of "2" blocks the next two loads, leaving "1" and then "0", and the
                    // third load goes ahead.
                    matrixesLeft = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (matrixesLeft > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = ((matrixesLeft - 1)).ToString();
                    }
                }
                catch { }
            }
            catch
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // The rebuild runs only when a listed control really changed its value. Freezing
                // avoids redrawing row by row, and the finally block unfreezes the form even when
                // the reload fails.
                if (itemEvent.ItemChanged)
                {
                    if (validatingControls.Contains(itemEvent.ItemUID))
                    {
                        IResourceCalendar UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCAL);
                        try
                        {
                            form.Freeze(true);
                            (UDO as UIUDOBean).LoadFromForm(form, true);
                            (UDO as UIUDOBean).LoadToFormAfterLoad(form);
                        }
                        catch (Exception ex)
                        {
                            // A failed refresh is shown and logged but not rethrown, so the user
                            // keeps the form with its values as they were.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's flag is set, neither the restore helper nor the layout
                // resizer runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                Form form = itemEvent.CurrentForm;
                // The restore helper always runs before the XML-driven resizer, and the resizer is
                // skipped for hidden forms.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if(form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Both the selector holder's form UID and the target form's type are checked, so
                // results meant for other forms are ignored.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                    ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
                {
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // SortedList keys are ordered, so Keys[0] is the first selected row, and
                        // only its HldCode is copied.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OCAL);
                            (udo as UIUDOBean).LoadFromForm(form);
                            CopyHolidays((string)(data[data.Keys[0]]["HldCode"]), udo);
                            (udo as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Unfreezing and disposing the static selector state happen whether or not
                        // the copy succeeded, so the next selection starts from clean settings.
                        form.Freeze(false);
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events whose form type matches the calendar form are routed to this
                // handler.
                var retVal = itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
                return retVal;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads every HLD1 row for the holiday code and appends one Holidays line per calendar
        /// day. An empty code or a null calendar adds nothing.
        /// </summary>
        private void CopyHolidays(string holidayCode, IResourceCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode)) return;
            if (udo == null) return;
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qm.SetSimpleWhereFields("HldCode");
                // The query selects start date, end date and remarks from HLD1, filtered on
                // HldCode.
                using (var rs = qm.ExecuteSimpleParameters(string.Empty, holidayCode))
                {
                    var recCount = rs.RecordCount;
                    // With no rows for the code, the calendar is left exactly as loaded.
                    if (recCount == 0) return;
                    // The cursor is placed on the last holiday line before any Add call. Any Add
                    // result other than 1 is treated as failure and aborts the copy.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (var i = 0; i < recCount; i++)
                    {
                        DateTime StrDate = rs.Fields.Item("StrDate").Value;
                        DateTime EndDate = rs.Fields.Item("EndDate").Value;
                        string Rmrks = rs.Fields.Item("Rmrks").Value;
                        // A single-day row adds one line. Otherwise the range is expanded with
                        // both ends included, so a start and end three days apart give four lines,
                        // each with the row's remarks.
                        if (StrDate == EndDate)
                        {
                            udo.Holidays.U_Date = StrDate;
                            udo.Holidays.U_Remarks = Rmrks;
                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.",StrDate));
                        }
                        else
                        {
                            var srcDates = new List<DateTime>();
                            // If EndDate is before StrDate the loop body never runs and that row
                            // adds nothing.
                            for (var dt = StrDate; dt <= EndDate; dt = dt.AddDays(1))
                            {
                                srcDates.Add(dt);
                            }
                            foreach (var d in srcDates)
                            {
                                udo.Holidays.U_Date = d;
                                udo.Holidays.U_Remarks = Rmrks;
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", d));
                            }
                        }
                        // The recordset moves forward only after the current row's fields are
                        // consumed.
                        rs.MoveNext();
                    }
                }
                
            }
            catch (Exception e)
            {

                // The original exception is kept as the inner exception. OnDataSelectionAfter
                // catches and registers it, so lines added before the failure can stay in the
                // object, but they are not written back to the form.
                throw new Exception(String.Format("An unexpected error occurred while the list of holidays was copying: {0}",e.Message),e);
            }
            
        }

        /// <summary>
        /// Each of the three tabs selects its own matrix for form settings and its pane level, from
        /// 1 to 3, inside a freeze pair. Any other item UID leaves the form untouched.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                #region change folder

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

                #endregion
            }
            catch (Exception ex)
            {
                // Errors are registered here and not rethrown, so OnItemPressedAfter's rethrow
                // never sees them.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
