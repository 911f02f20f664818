/*
 * Handles the events of the employee time sub-form of an operation time recording adjustment,
 * where employees are assigned to one parent line and their work periods summed. Each handler
 * follows the same round trip: a fresh adjustment document is filled from the form with
 * LoadFromForm, changed, and written back with LoadToForm. The header totals (earliest start,
 * latest end, duration) are recomputed on validation, activation, the recalc button and employee
 * or team selection. On save, the parent document kept in FormDataHolder under "ParentFormUdoKey"
 * gets this base line's employee rows replaced, optionally gets the line's start, end and hours
 * updated, and is loaded into the owner form named by "udsOwnFrm" before this form closes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments.Reporting;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ActivityTrace;
using CylaLia.ProcessForce.API.Documents.ActivityTrace.Status;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Reports.ReportTools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.ProcessForce.API.Overheads;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Files;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The event ID here matches the form type that HandleEvent accepts, so the handler only reacts
    /// to the employee time form.
    /// </summary>
    [EnableEvent("DORBEFEN_OprTRecAdjE")]
    class OperationTimeRecordingAdjustmentEmployeeTimeEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with no validating controls and builds the resizer from the form XML, so
        /// OnFormResizeAfter has layout data from the first event.
        /// </summary>
        public OperationTimeRecordingAdjustmentEmployeeTimeEventHandler()
        {
            validatingControls = new List<string>();
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Both link buttons suppress the default link action and open the master data form
        /// themselves, but only when the stored value resolves to a code in the user table;
        /// otherwise the press does nothing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "lnkResCode")
            {
                SetBubbleEvent(false);
                var resCode = form.DataSources.UserDataSources.Item("ResCode").ValueEx;
                // Looks the stored resource value up in the U_RscCode column of the resource
                // table; an empty result means no form is opened.
                resCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ORSC", "U_RscCode", resCode);
                if (!string.IsNullOrEmpty(resCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", resCode, ObjectTypes.WorkCentersResources, false);
                }
            }
            if (itemEvent.ItemUID == "lnkTeamCde")
            {
                SetBubbleEvent(false);
                var teamCde = form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx;
                teamCde = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OTEM", "U_TeamCode", teamCde);
                if (!string.IsNullOrEmpty(teamCde))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_19", teamCde, ObjectTypes.Team, false);
                }
            }
        }

        /// <summary>
        /// "Load" acts as a countdown of matrix loads to suppress: with "2", the next two loads are
        /// cancelled and the counter ends at "0". If the value can't be converted, the exception is
        /// swallowed and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "btnSave")
            {
                var parentEmployeeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                // udo holds the rows as currently edited on this form; the parent document below
                // is the one that gets changed.
                udo.LoadFromForm(form);

                // The parent document stored for this form is what gets written to the owner form,
                // so the changes below apply to it and not to a reload from the database.
                parentEmployeeRecording = FormDataHolder.GetResource(form.UniqueID, "ParentFormUdoKey") as IOperationTimeRecordingAdjustment;
                // BaseLine is the parent line number counted from 1, as shown by the parent Lines
                // access below; Int32.Parse throws if it is empty.
                int parentBaseLine = Int32.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);

                //first deleting all previous employees
                for (int i = parentEmployeeRecording.EmployeeTimeRecords.Count - 1; i >= 0; i--)
                {
                    parentEmployeeRecording.EmployeeTimeRecords.SetCurrentLine(i);
                    if (parentEmployeeRecording.EmployeeTimeRecords.U_EmplID > 0 && parentEmployeeRecording.EmployeeTimeRecords.U_BaseLine == parentBaseLine)
                    {
                        parentEmployeeRecording.EmployeeTimeRecords.DelRowAtPos(i);
                    }
                }

                // Rows without an employee, such as the empty row SetEmployeeData leaves at the
                // end, are not copied. Each copied row is appended, then made current through
                // Count - 1 before its fields are set.
                foreach (var employee in udo.EmployeeTimeRecords)
                {
                    if (employee.U_EmplID > 0)
                    {
                        parentEmployeeRecording.EmployeeTimeRecords.Add();
                        parentEmployeeRecording.EmployeeTimeRecords.SetCurrentLine(parentEmployeeRecording.EmployeeTimeRecords.Count - 1);
                        parentEmployeeRecording.EmployeeTimeRecords.U_BaseLine = employee.U_BaseLine;
                        parentEmployeeRecording.EmployeeTimeRecords.U_DateFrom = employee.U_DateFrom;
                        parentEmployeeRecording.EmployeeTimeRecords.U_DateTo = employee.U_DateTo;
                        parentEmployeeRecording.EmployeeTimeRecords.U_EmplID = employee.U_EmplID;
                        parentEmployeeRecording.EmployeeTimeRecords.U_TimeFrom = employee.U_TimeFrom;
                        parentEmployeeRecording.EmployeeTimeRecords.U_TimeTo = employee.U_TimeTo;
                    }
                }
                var set_report_time = form.DataSources.UserDataSources.Item("SveResTme").ValueEx;
                // With "Y", the parent line takes its period from the employees: start from the
                // earliest WorkStart, end from the latest WorkEnd. The date and time fields get
                // the same DateTime value each.
                if (!string.IsNullOrEmpty(set_report_time) && set_report_time == "Y")
                {
                    var first_employee = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderBy(emp => emp.WorkStart).FirstOrDefault();
                    var last_employee = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderByDescending(emp => emp.WorkEnd).FirstOrDefault();
                    // MinValue marks an unfilled time, so the parent line is left unchanged unless
                    // both ends are known.
                    if (first_employee != null && last_employee != null && first_employee.WorkStart != DateTime.MinValue && last_employee.WorkEnd != DateTime.MinValue)
                    {
                        // Lines is indexed from 0, so BaseLine 3 selects index 2.
                        parentEmployeeRecording.Lines.SetCurrentLine(parentBaseLine - 1);
                        parentEmployeeRecording.Lines.U_StartDate = first_employee.WorkStart;
                        parentEmployeeRecording.Lines.U_StartTime = first_employee.WorkStart;
                        parentEmployeeRecording.Lines.U_EndDate = last_employee.WorkEnd;
                        parentEmployeeRecording.Lines.U_EndTime = last_employee.WorkEnd;
                        parentEmployeeRecording.Lines.U_WorkingHours = OperationTimeRecordingAdjustmentHelper.CalcTotalWorkTime(udo);
                    }

                }

                // The owner form is found by the UID kept in "udsOwnFrm" and refreshed from the
                // changed parent document before this form is closed.
                var ownerFormUID = form.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx;
                SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item(ownerFormUID);

                parentEmployeeRecording.LoadToForm(parentForm);

                form.Close();
            }
            // Recalc rewrites the header totals from the current rows. When times are incomplete,
            // an error is shown on the status bar, but the document is still written back to the
            // form.
            if(itemEvent.ItemUID == "btnRecalc")
            {
                form.Freeze(true);
                try
                {
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                    udo.LoadFromForm(form);
                    if (!CalcHeaderTimes(form, udo))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationTimeRecording_AllDatesHasToBeFilled"),
                                                                   BoMessageTime.bmt_Medium,
                                                                   BoStatusBarMessageType.smt_Error);
                    }
                    udo.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Picks, among rows with an employee, the one with the earliest WorkStart and the one with
        /// the latest WorkEnd, which may be different employees. Since MinValue sorts first
        /// ascending, any employee row with no start makes the check fail, while a missing end
        /// fails only when no employee has one. On success it fills the five total fields and
        /// returns true; otherwise it clears them and returns false.
        /// </summary>
        private static bool CalcHeaderTimes(SAPbouiCOM.Form form, IOperationTimeRecordingAdjustment udo)
        {
            var firstEmployee = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderBy(emp => emp.WorkStart).FirstOrDefault();
            var lastEmployee = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderByDescending(emp => emp.WorkEnd).FirstOrDefault();
            try
            {
                form.Freeze(true);
                if (firstEmployee != null && lastEmployee != null && firstEmployee.WorkStart != DateTime.MinValue && lastEmployee.WorkEnd != DateTime.MinValue)
                {
                    // The DI bridge object formats the dates, and it is released in the finally
                    // block even if formatting throws.
                    SAPbobsCOM.SBObob oBridge = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge) as SAPbobsCOM.SBObob;
                    try
                    {
                        // Format_DateToString returns a recordset whose first field holds the date
                        // text, so it is read from Fields.Item(0).
                        form.DataSources.UserDataSources.Item("TotDteFr").ValueEx = oBridge.Format_DateToString(firstEmployee.WorkStart).Fields.Item(0).Value;
                        form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx = firstEmployee.WorkStart.ToString(ConfigurationHolder.Configuration[""].TimeFormat);
                        form.DataSources.UserDataSources.Item("TotDteTo").ValueEx = oBridge.Format_DateToString(lastEmployee.WorkEnd).Fields.Item(0).Value;
                        form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx = lastEmployee.WorkEnd.ToString(ConfigurationHolder.Configuration[""].TimeFormat);
                        var d = OperationTimeRecordingAdjustmentHelper.CalcTotalWorkTime(udo);
                        // Days are folded into the hour count so the hours don't wrap at 24: 1
                        // day, 2 h, 5 min, 7 s gives "26:05:07".
                        string word = string.Format("{0}:{1:D2}:{2:D2}", (d.Days * 24 + d.Hours), d.Minutes, d.Seconds);
                        form.DataSources.UserDataSources.Item("TotDur").ValueEx = word;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oBridge);
                    }
                    return true;
                }
                form.DataSources.UserDataSources.Item("TotDteFr").ValueEx = "";
                form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx = "";
                form.DataSources.UserDataSources.Item("TotDteTo").ValueEx = "";
                form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx = "";
                form.DataSources.UserDataSources.Item("TotDur").ValueEx = "";
                return false;
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// After any field validation the totals are recomputed and the document is written back.
        /// Errors are shown and registered instead of being thrown to the event loop.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecordingAdjustment udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                udo.LoadFromForm(form);
                CalcHeaderTimes(form, udo);
                udo.LoadToForm(form);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// On activation only the header total fields are refreshed; the document is not written
        /// back, so the matrix rows stay as they are.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            IOperationTimeRecordingAdjustment udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
            udo.LoadFromForm(form);
            CalcHeaderTimes(form, udo);
        }
        /// <summary>
        /// The resize is skipped while the form is hidden.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = base.application.Forms.Item(itemEvent.FormUID);
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        /// <summary>
        /// BaseLine is read before the try block; every row set here is tied to that parent line.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            form.Freeze(true);
            var parentBaseLine = Int32.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);

            try
            {
                var cfl = itemEvent.CFL_Event;
                if (cfl.ChooseFromListUID == "cflEmplFN" || cfl.ChooseFromListUID == "cflEmplLN")
                {
                    if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                    {
                        var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                        udo.LoadFromForm(form);
                        // The selected employee's ID is read from the first selected row only, so
                        // a multiple selection uses just the first.
                        Int32 emplId = (Int32)cfl.SelectedObjects.GetValue("empID", 0);
                        var currentRow = cfl.Row;
                        // cfl.Row counts matrix rows from 1, while the document's lines are
                        // indexed from 0.
                        udo.EmployeeTimeRecords.SetCurrentLine(currentRow - 1);
                        SetEmployeeData(udo, emplId, parentBaseLine);
                        CalcHeaderTimes(form, udo);
                        udo.LoadToForm(form);
                    }
                }
                // Selecting a team records its code, writes the chargehand into the current last
                // row, then each member with a non-zero ID into the new last row. Each
                // SetEmployeeData call appends another row: a chargehand and two members fill
                // three rows, with one empty row after them.
                if (cfl.ChooseFromListUID == "cflTeam")
                {
                    if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                    {
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        team.GetByKey(cfl.SelectedObjects.GetValue("Code", 0) as string);

                        var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                        udo.LoadFromForm(form);
                        form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx = team.U_TeamCode;
                        udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);
                        SetEmployeeData(udo, team.U_TeamChargehandId, parentBaseLine);
                        for (int i = 0; i < team.Members.Count; i++)
                        {
                            team.Members.SetCurrentLine(i);
                            if (team.Members.U_EmpId != 0)
                            {
                                udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);
                                SetEmployeeData(udo, team.Members.U_EmpId, parentBaseLine);
                            }
                        }
                        CalcHeaderTimes(form, udo);
                        udo.LoadToForm(form);
                    }
                }
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Writes the employee and base line to the current line and resets its times to MinValue,
        /// which CalcHeaderTimes treats as unfilled. It then calls Add and blanks the date and time
        /// fields once more, so the row left current after Add starts empty.
        /// </summary>
        private static void SetEmployeeData(IOperationTimeRecordingAdjustment udo, Int32 emplId, int parentBaseLine)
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
        /// Only events from forms of this form type are handled; all others are ignored.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OprTRecAdjE";
        }
        /// <summary>
        /// The XML path is built from the process working directory at construction time, so it
        /// resolves correctly only when the add-on runs from its install folder.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // xml name of form (full path) must be provided
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingsAdjustmentEmployeeTimeForm.xml"));
        }
    }
}
