/*
 * Handles the events of the employee-time form (form type "DORBEFEN_EmplTimeRec"), where the
 * employee time rows of one operation line are edited; that line is named by the "BaseLine" user
 * data source. Most handlers build an operation time recording object from the form with
 * LoadFromForm, change it, and write it back with LoadToForm. CalcHeaderTimes works out the header
 * totals (earliest start, latest end, total duration) from the employee rows, and it runs after
 * activation, validation, choose-from-list picks and recalculation. On save, the rows for this
 * base line are replaced in the parent object stored in FormDataHolder under "ParentFormUdoKey".
 * That object is then loaded into the owner form named by "udsOwnFrm", and this form closes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.MatrixHelpers;
using CylaLia.Core.UI.Wrappers.FilterWrappers;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.UI;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Keep this form type string in step with the check in HandleEvent, which also filters events
    /// by it.
    /// </summary>
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    class OperationTimeRecordingEmployeeTimeEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize layout is read here, at construction, so formresizer is ready when the first
        /// OnFormResizeAfter arrives.
        /// </summary>
        public OperationTimeRecordingEmployeeTimeEventHandler() : base()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // SetBubbleEvent(false) cancels the default link action. The resource code is looked
            // up in "@DORBEFEN_ORSC" by U_RscCode, and the resource form opens only when the
            // lookup returns a non-empty code.
            if (itemEvent.ItemUID == "lnkResCode")
            {
                SetBubbleEvent(false);
                string resCode = form.DataSources.UserDataSources.Item("ResCode").ValueEx;
                resCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ORSC", "U_RscCode", resCode);
                if (!string.IsNullOrEmpty(resCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", resCode, ObjectTypes.Resources, false);
            }
            // Here resCode holds the team code from "udsTeamCde", looked up in "@DORBEFEN_OTEM" by
            // U_TeamCode. As with the resource link, nothing opens when the lookup is empty.
            if (itemEvent.ItemUID == "lnkTeamCde")
            {
                SetBubbleEvent(false);
                string resCode = form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx;
                resCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OTEM", "U_TeamCode", resCode);
                if (!string.IsNullOrEmpty(resCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_19", resCode, ObjectTypes.Team, false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // "Load" works as a countdown: while it is positive, each matrix load is cancelled
                // and the counter drops by one. For example, "2" suppresses the next two loads and
                // lets later ones through. A value Convert.ToInt32 rejects lands in the empty
                // catch, and the load proceeds.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "btnSave")
            {
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                // childUdo holds the rows as they stand in this form. The object that is changed
                // and handed back to the owner form is the one taken from FormDataHolder just
                // below.
                var childUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (childUdo as UIUDOBean).LoadFromForm(form);
                udo = FormDataHolder.GetResource(form.UniqueID, "ParentFormUdoKey") as IOperationTimeRecording;
                // BaseLine must hold an integer, since int.Parse throws on any other text.
                int baseLine = int.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);
                //Delete old records
                for (int i = udo.EmployeeTimeRecords.Count - 1; i >= 0; i--)
                {
                    udo.EmployeeTimeRecords.SetCurrentLine(i);
                    if (udo.EmployeeTimeRecords.U_EmplID > 0 && udo.EmployeeTimeRecords.U_BaseLine == baseLine)
                    {
                        udo.EmployeeTimeRecords.DelRowAtPos(i);
                    }
                }

                //Add new records
                foreach (IOperationTimeRecordingEmployeeTimeRecords emp in childUdo.EmployeeTimeRecords)
                {
                    // Rows without an employee (U_EmplID 0) are skipped. Each copied row is
                    // written into the last line and then added, the same pattern SetEmployeeData
                    // uses.
                    if (emp.U_EmplID > 0)
                    {
                        udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);
                        udo.EmployeeTimeRecords.U_BaseLine = emp.U_BaseLine;
                        udo.EmployeeTimeRecords.U_DateFrom = emp.U_DateFrom;
                        udo.EmployeeTimeRecords.U_DateTo = emp.U_DateTo;
                        udo.EmployeeTimeRecords.U_EmplID = emp.U_EmplID;
                        udo.EmployeeTimeRecords.U_TimeFrom = emp.U_TimeFrom;
                        udo.EmployeeTimeRecords.U_TimeTo = emp.U_TimeTo;
                        udo.EmployeeTimeRecords.U_TeamCode = emp.U_TeamCode;
                        udo.EmployeeTimeRecords.Add();
                    }
                }

                #region save reported time ?
                // Times are copied to the operation line only when the value is exactly "Y"; an
                // empty value or any other text skips this block.
                string save = form.DataSources.UserDataSources.Item("SveResTme").ValueEx;
                if (!string.IsNullOrEmpty(save) && save == "Y")
                {
                    // The earliest WorkStart and the latest WorkEnd among employee rows bound the
                    // operation. For example, rows 08:00–12:00 and 10:00–16:00 give start 08:00
                    // and end 16:00.
                    var min = childUdo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderBy(emp => emp.WorkStart).FirstOrDefault();
                    var max = childUdo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderByDescending(emp => emp.WorkEnd).FirstOrDefault();
                    if (min != null && max != null && (min.WorkStart != DateTime.MinValue) && (max.WorkEnd != DateTime.MinValue))
                    {
                        // Times are copied only when SveResTme is "Y", at least one employee row
                        // exists and the dates are filled; otherwise the operation line keeps its own dates.
                        udo.Lines.SetCurrentLine(baseLine - 1);
                        // The line selected above is baseLine - 1, so BaseLine counts from one
                        // (BaseLine 3 edits index 2). Both the date and the time fields receive
                        // the full DateTime value.
                        udo.Lines.U_StartDate = min.WorkStart;
                        udo.Lines.U_StartTime = min.WorkStart;

                        udo.Lines.U_EndDate = max.WorkEnd;
                        udo.Lines.U_EndTime = max.WorkEnd;

                        // Working hours are computed from childUdo, so only this form's employee
                        // rows count toward the total.
                        udo.Lines.U_WorkingHours = OperationTimeRecordingHelper.CalcTotalWorkTime(childUdo);
                    }
                }
                #endregion
                
                // The owner form's UID comes from "udsOwnFrm". The parent object is loaded into
                // that form before this one closes.
                var ownerForm = form.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx;
                var tempform = ConnectionHolder.Application.Forms.Item(ownerForm);
                (udo as UIUDOBean).LoadToForm(tempform);
                form.Close();
            }
            if (itemEvent.ItemUID == "btnRecalc")
            {
                // The form is frozen around the rebuild and unfrozen in finally, even when loading
                // or calculation throws.
                form.Freeze(true);
                try
                {

                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // When the totals cannot be computed, an error goes to the status bar. The
                    // object is still written back, so the cleared header fields appear.
                    if (!CalcHeaderTimes(form, udo))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationTimeRecording_AllDatesHasToBeFilled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                    (udo as UIUDOBean).LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Returns true after filling the five header fields. It clears them and returns false when
        /// no row has an employee, or when the earliest start or latest end is DateTime.MinValue.
        /// </summary>
        private static bool CalcHeaderTimes(Form form, IOperationTimeRecording udo)
        {
            var min = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderBy(emp => emp.WorkStart).FirstOrDefault();
            var max = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderByDescending(emp => emp.WorkEnd).FirstOrDefault();

            form.Freeze(true);
            try
            {
                if (min != null && max != null && (min.WorkStart != DateTime.MinValue) && (max.WorkEnd != DateTime.MinValue))
                {
                    SBObob bridgeService = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoBridge) as SBObob;
                    try
                    {
                        // Dates go through the DI bridge's Format_DateToString and are read from
                        // the first field of the result. Times use the configured TimeFormat.
                        form.DataSources.UserDataSources.Item("TotDteFr").ValueEx = bridgeService.Format_DateToString(min.WorkStart).Fields.Item(0).Value;
                        form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx = min.WorkStart.ToString(ConfigurationHolder.Configuration[""].TimeFormat);
                        form.DataSources.UserDataSources.Item("TotDteTo").ValueEx = bridgeService.Format_DateToString(max.WorkEnd).Fields.Item(0).Value;
                        form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx = max.WorkEnd.ToString(ConfigurationHolder.Configuration[""].TimeFormat);

                        TimeSpan ts = OperationTimeRecordingHelper.CalcTotalWorkTime(udo);
                        // Whole days are folded into the hour count. For example, 1 day 2 h 5 min
                        // 9 s becomes "26:05:09".
                        string time = string.Format("{0}:{1:D2}:{2:D2}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
                        form.DataSources.UserDataSources.Item("TotDur").ValueEx = time;
                    }
                    finally
                    {
                        // The bridge COM object is released in finally, whether or not formatting
                        // throws.
                        COMObjectTool.ReleaseCOMObject(bridgeService);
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
        /// Re-runs the header totals after any validated field. The return inside try still passes
        /// through finally, so the form is always unfrozen.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (udo as UIUDOBean).LoadFromForm(form);
                CalcHeaderTimes(form, udo);
                (udo as UIUDOBean).LoadToForm(form);
                return;
            }
            catch (Exception ex)
            {
                // An error is shown on the status bar and registered rather than rethrown, so the
                // event chain continues.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Only the header totals are refreshed here; unlike the other handlers, the object is not
        /// written back with LoadToForm.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
            (udo as UIUDOBean).LoadFromForm(form);
            CalcHeaderTimes(form, udo);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is fetched by the event's FormUID and resized only while it is visible.
            Form form = this.application.Forms.Item(itemEvent.FormUID);
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            form.Freeze(true);
            // The target base line is read once, and every row added by either list gets it.
            int baseLine = int.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                // Both employee lists add one row per selected entry, taking the "empID" column of
                // each selected row.
                if (cflEvent.ChooseFromListUID == "cflEmplFN" || cflEvent.ChooseFromListUID == "cflEmplLN")
                {
                    if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                    {
                        var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        (udo as UIUDOBean).LoadFromForm(form);
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            int empId = (int)cflEvent.SelectedObjects.GetValue("empID", i);
                            udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);
                            SetEmployeeData(udo, empId, baseLine, "");
                        }
                        CalcHeaderTimes(form, udo);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                if (cflEvent.ChooseFromListUID == "cflTeam")
                {
                    if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                    {
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        // Only the first selected team is used, loaded by its "Code". Its team
                        // code is written to "udsTeamCde" for the team link.
                        team.GetByKey(cflEvent.SelectedObjects.GetValue("Code", 0) as string);
                        var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        (udo as UIUDOBean).LoadFromForm(form);
                        form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx = team.U_TeamCode;
                        udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);
                        // The chargehand's row is added first. Then a row is added for each member
                        // with a nonzero U_EmpId, and every one is tagged with the team code.
                        SetEmployeeData(udo, team.U_TeamChargehandId, baseLine, team.U_TeamCode);
                        for (int i = 0; i < team.Members.Count; i++)
                        {
                            team.Members.SetCurrentLine(i);
                            if (team.Members.U_EmpId != 0)
                            {
                                udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);
                                SetEmployeeData(udo, team.Members.U_EmpId, baseLine, team.U_TeamCode);
                            }
                        }
                        CalcHeaderTimes(form, udo);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }


            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the current line with the employee, the base line and the team code. Both dates
        /// are set to the company date and both times to DateTime.MinValue, and then the line is
        /// added. After Add, the four date and time fields are set back to DateTime.MinValue on
        /// whatever line is then current.
        /// </summary>
        private static void SetEmployeeData(IOperationTimeRecording udo, int emplId, int parentBaseLine, string teamCode)
        {
            udo.EmployeeTimeRecords.U_EmplID = emplId;
            udo.EmployeeTimeRecords.U_BaseLine = parentBaseLine;
            udo.EmployeeTimeRecords.U_DateFrom = ConnectionHolder.GetCompanyDate("");
            udo.EmployeeTimeRecords.U_TimeFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_DateTo = ConnectionHolder.GetCompanyDate("");
            udo.EmployeeTimeRecords.U_TimeTo = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TeamCode = teamCode;
            udo.EmployeeTimeRecords.Add();
            udo.EmployeeTimeRecords.U_DateFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_DateTo = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeTo = DateTime.MinValue;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only events from this form type, matching the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_EmplTimeRec";
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is relative to Environment.CurrentDirectory, so the XML must sit
            // under the process's working directory.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory,
                    "UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingEmployeeTimeForm.xml"));
        }
    }
}
