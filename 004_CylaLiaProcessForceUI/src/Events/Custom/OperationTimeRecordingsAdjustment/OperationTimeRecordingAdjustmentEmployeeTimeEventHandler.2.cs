/*
 * Handles the form where the employee time rows for one line of an operation time recording
 * adjustment are edited. Most handlers build a fresh adjustment UDO with LoadFromForm, change it,
 * recompute the totals through CalcHeaderTimes and write it back with LoadToForm. Choosing
 * employees or a team fills rows through SetEmployeeData, which adds a new row after each one it
 * fills. Saving merges the rows into the parent form's UDO, kept in FormDataHolder under
 * "ParentFormUdoKey", and can also set the parent line's start, end and hours. It then loads that
 * UDO into the owning form named in "udsOwnFrm" and closes this form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Utils.Extensions;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.ProcessOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// HandleEvent checks for the same form type string, so the two must stay in step.
    /// </summary>
    [EnableEvent("DORBEFEN_OprTRecAdjE")]
    internal class OperationTimeRecordingAdjustmentEmployeeTimeEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the inherited resize and validation state, then loads the layout used when the
        /// form is resized.
        /// </summary>
        public OperationTimeRecordingAdjustmentEmployeeTimeEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
            InitializeFormResizeInfo();
        }
        /// <summary>
        /// Both link buttons turn off bubbling so the default link action does not run. They map
        /// the code on the form to a master data code and open the matching form, or open nothing
        /// if the lookup returns an empty string.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "lnkResCode")
            {
                SetBubbleEvent(false);
                string rsCode = frm.DataSources.UserDataSources.Item("ResCode").ValueEx;
                rsCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ORSC", "U_RscCode", rsCode);
                if (!string.IsNullOrEmpty(rsCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", rsCode, API.Core.ObjectTypes.otResource, false);
                }
            }
            if (itemEvent.ItemUID == "lnkTeamCde")
            {
                SetBubbleEvent(false);
                string rsCode = frm.DataSources.UserDataSources.Item("udsTeamCde").ValueEx;
                rsCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OTEM", "U_TeamCode", rsCode);
                if (!string.IsNullOrEmpty(rsCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_19", rsCode, API.Core.ObjectTypes.otTeam, false);
                }
            }
        }

        /// <summary>
        /// "Load" counts matrix loads still to suppress. With Load = 2, the next two loads are
        /// cancelled and the count drops to 0, so the third goes through. A missing or non-numeric
        /// value is swallowed by the catch, and the load then goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                int load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception) { }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "btnSave")
            {

                IOperationTimeRecordingAdjustment headerUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IOperationTimeRecordingAdjustment>();
                IOperationTimeRecordingAdjustment formUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IOperationTimeRecordingAdjustment>();
                (formUdo as API.Core.UIUDOBean).LoadFromForm(frm);
                // The UDO kept for the parent form replaces the new instance, so the edits below
                // change that shared object, which is later loaded into the parent form.
                headerUdo = FormDataHolder.GetResource(frm.UniqueID, "ParentFormUdoKey") as IOperationTimeRecordingAdjustment;

                // BaseLine is the number of the parent line these rows belong to. int.Parse throws
                // if it is empty.
                int baseLine = int.Parse(frm.DataSources.UserDataSources.Item("BaseLine").ValueEx);

                // Goes backwards so that DelRowAtPos does not shift rows not yet visited. Only
                // rows with an employee and this base line are removed, and rows of other lines
                // stay.
                for (int i = headerUdo.EmployeeTimeRecords.Count - 1; i >= 0; i--)
                {
                    headerUdo.EmployeeTimeRecords.SetCurrentLine(i);
                    if (headerUdo.EmployeeTimeRecords.U_EmplID > 0 && headerUdo.EmployeeTimeRecords.U_BaseLine == baseLine)
                        headerUdo.EmployeeTimeRecords.DelRowAtPos(i);
                }
                // Copies the edited rows back in place of the ones just removed. Rows without an
                // employee, such as the empty row SetEmployeeData leaves at the end, are skipped.
                foreach (var emp in formUdo.EmployeeTimeRecords)
                {
                    if (emp.U_EmplID <= 0)
                        continue;
                    headerUdo.EmployeeTimeRecords.Add();
                    headerUdo.EmployeeTimeRecords.SetCurrentLine(headerUdo.EmployeeTimeRecords.Count - 1);
                    headerUdo.EmployeeTimeRecords.U_BaseLine = emp.U_BaseLine;
                    headerUdo.EmployeeTimeRecords.U_DateFrom = emp.U_DateFrom;
                    headerUdo.EmployeeTimeRecords.U_DateTo = emp.U_DateTo;
                    headerUdo.EmployeeTimeRecords.U_EmplID = emp.U_EmplID;
                    headerUdo.EmployeeTimeRecords.U_TimeFrom = emp.U_TimeFrom;
                    headerUdo.EmployeeTimeRecords.U_TimeTo = emp.U_TimeTo;

                }

                string setResourceTime = frm.DataSources.UserDataSources.Item("SveResTme").ValueEx;
                if (!string.IsNullOrEmpty(setResourceTime) && setResourceTime == "Y")
                {
                    // Takes the earliest WorkStart and the latest WorkEnd among rows with an
                    // employee. They may come from different rows.
                    IOperationTimeRecordingAdjustmentEmployeesTimeRecordings minDate = (from em in formUdo.EmployeeTimeRecords where em.U_EmplID > 0 orderby em.WorkStart select em).FirstOrDefault();
                    IOperationTimeRecordingAdjustmentEmployeesTimeRecordings maxDate = (from em in formUdo.EmployeeTimeRecords where em.U_EmplID > 0 orderby em.WorkEnd descending select em).FirstOrDefault();
                    if (minDate != null && maxDate != null)
                    {
                        headerUdo.Lines.SetCurrentLine(baseLine - 1);
                        headerUdo.Lines.U_StartDate = minDate.WorkStart;
                        headerUdo.Lines.U_StartTime = minDate.WorkStart;
                        headerUdo.Lines.U_EndDate = maxDate.WorkEnd;
                        headerUdo.Lines.U_EndTime = maxDate.WorkEnd;
                        headerUdo.Lines.U_WorkingHours = OperationTimeRecordingAdjustmentHelper.CalcTotalWorkTime(formUdo);
                    }
                }
                string ownFormUID = frm.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx;
                SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item(ownFormUID);
                (headerUdo as API.Core.UIUDOBean).LoadToForm(parentForm);
                frm.Close();
            }
            // Recalculates the totals. If the dates are incomplete it shows an error, but the UDO
            // is still loaded back to the form.
            if (itemEvent.ItemUID == "btnRecalc")
            {
                frm.Freeze(true);
                try
                {
                    IOperationTimeRecordingAdjustment formUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IOperationTimeRecordingAdjustment>();
                    (formUdo as API.Core.UIUDOBean).LoadFromForm(frm);
                    if (!CalcHeaderTimes(frm, formUdo))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationTimeRecording_AllDatesHasToBeFilled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                    (formUdo as API.Core.UIUDOBean).LoadToForm(frm);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Fills the five total fields from the employee rows and returns true, or clears them and
        /// returns false. An unset start (DateTime.MinValue) sorts first, so any row missing a
        /// start makes it fail. An unset end sorts last, so it fails on ends only when every end is
        /// unset.
        /// </summary>
        private static bool CalcHeaderTimes(SAPbouiCOM.Form form, IOperationTimeRecordingAdjustment udo)
        {
            IOperationTimeRecordingAdjustmentEmployeesTimeRecordings minDate = (from em in udo.EmployeeTimeRecords where em.U_EmplID > 0 orderby em.WorkStart select em).FirstOrDefault();
            IOperationTimeRecordingAdjustmentEmployeesTimeRecordings maxDate = (from em in udo.EmployeeTimeRecords where em.U_EmplID > 0 orderby em.WorkEnd descending select em).FirstOrDefault();
            try
            {
                // Callers may already have frozen the form, and this freeze is released in the
                // finally below.
                form.Freeze(true);
                if (minDate != null && maxDate != null && minDate.WorkStart != DateTime.MinValue && maxDate.WorkEnd != DateTime.MinValue)
                {
                    // The company's bridge object formats the date in the company's date format.
                    // It is released in the finally even if formatting throws.
                    SAPbobsCOM.SBObob oBridge = (CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge) as SAPbobsCOM.SBObob);
                    try
                    {
                        form.DataSources.UserDataSources.Item("TotDteFr").ValueEx = oBridge.Format_DateToString(minDate.WorkStart).Fields.Item(0).Value;
                        // The time format comes from the configuration entry stored under an empty
                        // key.
                        form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx = minDate.WorkStart.ToString(CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].TimeFormat);
                        form.DataSources.UserDataSources.Item("TotDteTo").ValueEx = oBridge.Format_DateToString(maxDate.WorkEnd).Fields.Item(0).Value;
                        form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx = maxDate.WorkEnd.ToString(CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].TimeFormat);
                        TimeSpan ts = OperationTimeRecordingAdjustmentHelper.CalcTotalWorkTime(udo);
                        // Days are folded into the hours so that durations over a day show as
                        // total hours. For example, 1 day, 2 h, 5 min and 9 s becomes "26:05:09".
                        string hhmmss = string.Format("{0}:{1:D2}:{2:D2}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
                        form.DataSources.UserDataSources.Item("TotDur").ValueEx = hhmmss;
                    }
                    finally
                    {
                        COMObjectTool.ReleaseCOMObject(oBridge);
                    }
                    return true;
                }
                else
                {
                    form.DataSources.UserDataSources.Item("TotDteFr").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotDteTo").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotDur").ValueEx = "";
                    return false;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Recomputes the totals after any validate event on the form. Errors are shown on the
        /// status bar and registered, and the finally still unfreezes the form.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                frm.Freeze(true);
                IOperationTimeRecordingAdjustment formUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IOperationTimeRecordingAdjustment>();
                (formUdo as API.Core.UIUDOBean).LoadFromForm(frm);

                CalcHeaderTimes(frm, formUdo);
                (formUdo as API.Core.UIUDOBean).LoadToForm(frm);

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Only refreshes the total fields. The UDO is not written back, so the matrix is left as
        /// it is.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            IOperationTimeRecordingAdjustment formUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IOperationTimeRecordingAdjustment>();
            (formUdo as API.Core.UIUDOBean).LoadFromForm(frm);
            CalcHeaderTimes(frm, formUdo);
        }

        /// <summary>
        /// Resizes only when the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = application.Forms.Item(itemEvent.FormUID);
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;

            frm.Freeze(true);
            // Read before the try, so a parse failure here leaves the form frozen.
            int baseLine = int.Parse(frm.DataSources.UserDataSources.Item("BaseLine").ValueEx);
            try
            {
                var choose = itemEvent.CFL_Event;
                // Both employee lists use the first selected row only. The matrix row is 1-based,
                // so row 2 writes line index 1. SetEmployeeData then adds a row after it.
                if (choose.ChooseFromListUID == "cflEmplFN" || choose.ChooseFromListUID == "cflEmplLN")
                {
                    if (choose.SelectedObjects != null && choose.SelectedObjects.Rows.Count > 0)
                    {
                        IOperationTimeRecordingAdjustment formUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IOperationTimeRecordingAdjustment>();
                        (formUdo as API.Core.UIUDOBean).LoadFromForm(frm);
                        int empId = (int)choose.SelectedObjects.GetValue("empID", 0);
                        int row = choose.Row;
                        formUdo.EmployeeTimeRecords.SetCurrentLine(row - 1);
                        SetEmployeeData(formUdo, empId, baseLine);

                        CalcHeaderTimes(frm, formUdo);

                        (formUdo as API.Core.UIUDOBean).LoadToForm(frm);
                    }
                }
                // The team's chargehand goes into the last row, which is usually the empty
                // trailing row. Each member with a nonzero id goes into the row added by the call
                // before. For example, one empty row plus a chargehand and two members gives three
                // filled rows and one new empty row. Employees already listed are not checked for.
                if (choose.ChooseFromListUID == "cflTeam" && choose.SelectedObjects != null && choose.SelectedObjects.Rows.Count > 0)
                {
                    ITeam udoTeam = API.Core.Factory.UdoFactoryClass.CreateDocument<ITeam>();
                    udoTeam.GetByKey(choose.SelectedObjects.GetValue("Code", 0) as string);
                    IOperationTimeRecordingAdjustment formUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IOperationTimeRecordingAdjustment>();
                    (formUdo as API.Core.UIUDOBean).LoadFromForm(frm);
                    frm.DataSources.UserDataSources.Item("udsTeamCde").ValueEx = udoTeam.U_TeamCode;
                    formUdo.EmployeeTimeRecords.SetCurrentLine(formUdo.EmployeeTimeRecords.Count - 1);
                    SetEmployeeData(formUdo, udoTeam.U_TeamChargehandId, baseLine);

                    for (int i = 0; i < udoTeam.Members.Count; i++)
                    {
                        udoTeam.Members.SetCurrentLine(i);
                        // Members with no employee id are skipped.
                        if (udoTeam.Members.U_EmpId == 0)
                            continue;
                        formUdo.EmployeeTimeRecords.SetCurrentLine(formUdo.EmployeeTimeRecords.Count - 1);
                        SetEmployeeData(formUdo, udoTeam.Members.U_EmpId, baseLine);
                    }

                    CalcHeaderTimes(frm, formUdo);
                    (formUdo as API.Core.UIUDOBean).LoadToForm(frm);
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the employee and base line to the current row and clears its four date and time
        /// fields, so the totals treat the row as unset until dates are entered. Add then appends a
        /// row, and its date and time fields are cleared again.
        /// </summary>
        private static void SetEmployeeData(IOperationTimeRecordingAdjustment udo, int emplId, int parentBaseLine)
        {
            udo.EmployeeTimeRecords.U_EmplID = emplId;
            udo.EmployeeTimeRecords.U_BaseLine = parentBaseLine;
            udo.EmployeeTimeRecords.U_DateFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_DateTo = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeTo = DateTime.MinValue;
            udo.EmployeeTimeRecords.Add();

            udo.EmployeeTimeRecords.U_DateFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_DateTo = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeTo = DateTime.MinValue;
        }

        /// <summary>
        /// Limits this handler to the employee time form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OprTRecAdjE";
        }

        /// <summary>
        /// The layout file is found relative to the process's current directory, not the
        /// assembly's.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingsAdjustmentEmployeeTimeForm.xml"));
        }
    }
}
