/*
 * Drives a form for editing the employee time rows of one line of an operation time recording, and
 * copies them back to the form that owns that line. Most handlers build a fresh document object
 * from this form with LoadFromForm, change it, and write it back with LoadToForm. CalcHeaderTimes
 * fills the total start, end and duration fields from the rows that have an employee.
 * Choose-from-list picks add employees or a whole team as new rows, all stamped with the form's
 * BaseLine. Saving replaces that line's rows in the parent document held by FormDataHolder,
 * reloads the owner form from it and closes this form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// HandleEvent below checks the same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    internal class OperationTimeRecordingEmployeeTimeEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingEmployeeTimeEventHandler()
        {
            // The base-class fields are set before InitializeFormResizeInfo builds the resizer
            // that OnFormResizeAfter uses.
            isInitResizing = true;
            validatingControls = new List<string>();
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // For both link buttons the default link action is cancelled even when the lookup
            // returns an empty code, in which case nothing opens.
            if (itemEvent.ItemUID == "lnkResCode")
            {
                SetBubbleEvent(false);
                string rescode = form.DataSources.UserDataSources.Item("ResCode").ValueEx;
                // The stored value is passed to MasterDataHelper.GetMasterDataCode with the
                // resource table and column names, and its result becomes the key for the resource
                // master data form.
                rescode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ORSC", "U_RscCode", rescode);

                if (!string.IsNullOrEmpty(rescode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", rescode, ObjectTypes.otResource);
                }
            }

            if (itemEvent.ItemUID == "lnkTeamCde")
            {
                SetBubbleEvent(false);
                string teamCode = form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx;
                // The team link does the same lookup against the team table and opens the team
                // master data form.
                teamCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OTEM", "U_TeamCode", teamCode);

                if (!string.IsNullOrEmpty(teamCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_19", teamCode, ObjectTypes.otTeam);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The "Load" data source acts as a countdown that swallows matrix load events: with Load =
        /// 2 the next two loads are cancelled (2→1, 1→0) and the third goes through. A value that
        /// fails to convert raises an exception that is ignored, so the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int i = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (i > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                }
            }
            catch (Exception)
            {
            }

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "btnSave")
            {
                IOperationTimeRecording parentUdo =
                    (IOperationTimeRecording) UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOtr);
                // currentUdo holds the rows as edited in this form; parentUdo is the document of
                // the owner form.
                IOperationTimeRecording currentUdo =
                    (IOperationTimeRecording) UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOtr);
                ((UIUDOBean) currentUdo).LoadFromForm(form);

                // Expects the owner's document to have been stored in FormDataHolder under this
                // form's UniqueID and the key "ParentFormUdoKey".
                parentUdo =
                    FormDataHolder.GetResource(form.UniqueID, "ParentFormUdoKey") as IOperationTimeRecording;
                // BaseLine identifies which parent line this form edits; an empty or non-numeric
                // value makes int.Parse throw.
                int cntBaseLine = int.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);

                // Walks backwards so that deleting a row does not shift the indexes still to be
                // visited. Only rows with an employee that belong to this base line go; rows of
                // other lines and rows without an employee stay.
                for (int index = parentUdo.EmployeeTimeRecords.Count - 1; index >= 0; index--)
                {
                    parentUdo.EmployeeTimeRecords.SetCurrentLine(index);
                    if (parentUdo.EmployeeTimeRecords.U_EmplID > 0 &&
                        parentUdo.EmployeeTimeRecords.U_BaseLine == cntBaseLine)
                    {
                        parentUdo.EmployeeTimeRecords.DelRowAtPos(index);
                    }
                }


                // Rows without an employee are skipped. For each other row, the parent's last row
                // is filled and Add appends another after it, the same pattern SetEmployeeData
                // uses.
                foreach (var item in currentUdo.EmployeeTimeRecords)
                {
                    if (item.U_EmplID <= 0) continue;
                    parentUdo.EmployeeTimeRecords.SetCurrentLine(parentUdo.EmployeeTimeRecords.Count - 1);

                    parentUdo.EmployeeTimeRecords.U_BaseLine = item.U_BaseLine;
                    parentUdo.EmployeeTimeRecords.U_DateFrom = item.U_DateFrom;
                    parentUdo.EmployeeTimeRecords.U_DateTo = item.U_DateTo;
                    parentUdo.EmployeeTimeRecords.U_EmplID = item.U_EmplID;
                    parentUdo.EmployeeTimeRecords.U_TimeFrom = item.U_TimeFrom;
                    parentUdo.EmployeeTimeRecords.U_TimeTo = item.U_TimeTo;
                    parentUdo.EmployeeTimeRecords.U_TeamCode = item.U_TeamCode;

                    parentUdo.EmployeeTimeRecords.Add();
                }

                string sveResTme = form.DataSources.UserDataSources.Item("SveResTme").ValueEx;

                // With "Y", the parent line's start, end and working hours are taken from these
                // rows as well.
                if (!string.IsNullOrEmpty(sveResTme) && sveResTme == "Y")
                {
                    // first and last are chosen separately and may be different rows: for rows
                    // 08:00–12:00 and 10:00–15:00, first starts at 08:00 and last ends at 15:00.
                    var first = currentUdo.EmployeeTimeRecords
                        .Where(em => em.U_EmplID > 0)
                        .OrderBy(emp => emp.WorkStart)
                        .FirstOrDefault();
                    var last = currentUdo.EmployeeTimeRecords
                        .Where(em => em.U_EmplID > 0)
                        .OrderByDescending(emp => emp.WorkEnd)
                        .FirstOrDefault();

                    // BaseLine is 1-based and line positions are 0-based, so BaseLine 3 selects
                    // line index 2.
                    parentUdo.Lines.SetCurrentLine(cntBaseLine - 1);

                    if (first != null && last != null)
                    {
                        // The same DateTime value is written to both the date field and the time
                        // field of the line.
                        parentUdo.Lines.U_StartDate = first.WorkStart;
                        parentUdo.Lines.U_StartTime = first.WorkStart;
                        parentUdo.Lines.U_EndDate = last.WorkEnd;
                        parentUdo.Lines.U_EndTime = last.WorkEnd;

                        // Working hours come from the helper's total over the rows, not from end
                        // minus start.
                        parentUdo.Lines.U_WorkingHours = OperationTimeRecordingHelper.CalcTotalWorkTime(currentUdo);
                    }
                }

                // udsOwnFrm holds the UID of the owner form. The parent document is loaded into
                // that form before this form closes.
                var formUid = form.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx;
                var ownerForm = ConnectionHolder.Application.Forms.Item(formUid);
                (parentUdo as UIUDOBean).LoadToForm(ownerForm);

                form.Close();
            }

            // Recalculate refreshes the totals. When they cannot be filled it shows an error, but
            // the form is still reloaded from the document.
            if (itemEvent.ItemUID == "btnRecalc")
            {
                form.Freeze(true);
                try
                {
                    IOperationTimeRecording currentUdo =
                        (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOtr);
                    (currentUdo as UIUDOBean).LoadFromForm(form);

                    if (!CalcHeaderTimes(form, currentUdo))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_OperationTimeRecording_AllDatesHasToBeFilled"),
                            BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }

                    (currentUdo as UIUDOBean).LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Returns true after filling the five total fields, or false after clearing them. It
        /// freezes the form itself, so callers that have already frozen it nest the calls.
        /// </summary>
        private static bool CalcHeaderTimes(Form form, IOperationTimeRecording udo)
        {
            var first = udo.EmployeeTimeRecords
                .Where(em => em.U_EmplID > 0)
                .OrderBy(emp => emp.WorkStart)
                .FirstOrDefault();
            var last = udo.EmployeeTimeRecords
                .Where(em => em.U_EmplID > 0)
                .OrderByDescending(emp => emp.WorkEnd)
                .FirstOrDefault();
            form.Freeze(true);
            try
            {
                // DateTime.MinValue counts as unset. If the earliest start or the latest end is
                // unset, every total is cleared.
                if (first != null && last != null && first.WorkStart != DateTime.MinValue &&
                    last.WorkEnd != DateTime.MinValue)
                {
                    // The SBObob bridge formats dates in the company's date format and is released
                    // in the finally block even if formatting throws.
                    SAPbobsCOM.SBObob oBridge = (SAPbobsCOM.SBObob) ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);

                    try
                    {
                        form.DataSources.UserDataSources.Item("TotDteFr").ValueEx =
                            oBridge.Format_DateToString(first.WorkStart).Fields.Item(0).Value;
                        // Times are formatted with the configured TimeFormat, not the date format
                        // used for the date fields.
                        form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx =
                            first.WorkStart.ToString(ConfigurationHolder.Configuration[""].TimeFormat);
                        form.DataSources.UserDataSources.Item("TotDteTo").ValueEx =
                            oBridge.Format_DateToString(last.WorkEnd).Fields.Item(0).Value;
                        form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx =
                            last.WorkEnd.ToString(ConfigurationHolder.Configuration[""].TimeFormat);

                        var duration = OperationTimeRecordingHelper.CalcTotalWorkTime(udo);

                        // Days are folded into hours, and hours are not padded: 1 day 2 h 5 min 7
                        // s gives "26:05:07".
                        var valueEx = $"{duration.Days*24 + duration.Hours}:{duration.Minutes:D2}:{duration.Seconds:D2}";
                        form.DataSources.UserDataSources.Item("TotDur").ValueEx = valueEx;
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
        /// After any validation the totals are recalculated and the form is reloaded. Failures are
        /// shown in the status bar and registered instead of being thrown to the caller.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecording currentUdo =
                    (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOtr);
                (currentUdo as UIUDOBean).LoadFromForm(form);
                CalcHeaderTimes(form, currentUdo);
                (currentUdo as UIUDOBean).LoadToForm(form);
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// On activation only the total fields are refreshed; the document is not written back to
        /// the form.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            IOperationTimeRecording currentUdo =
                (IOperationTimeRecording) UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOtr);
            (currentUdo as UIUDOBean).LoadFromForm(form);

            CalcHeaderTimes(form, currentUdo);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is looked up by FormUID through the application, and resizing is skipped
            // while it is hidden.
            var form = application.Forms.Item(itemEvent.FormUID);
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            form.Freeze(true);
            // Every row added by either pick is stamped with this form's BaseLine.
            int parentBaseLine = int.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);

            try
            {
                SAPbouiCOM.IChooseFromListEvent cflEvent = itemEvent.CFL_Event;

                // Either employee list adds one row per selected employee. Rows already on the
                // form are not checked, so picking the same employee again adds a second row.
                if (cflEvent.ChooseFromListUID == "cflEmplFN" || cflEvent.ChooseFromListUID == "cflEmplLN")
                {
                    if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                    {
                        IOperationTimeRecording currentUdo =
                            (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOtr);
                        (currentUdo as UIUDOBean).LoadFromForm(form);

                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            // The empID column of each selected row is cast directly to int.
                            int EmplId = (int)cflEvent.SelectedObjects.GetValue("empID", i);
                            currentUdo.EmployeeTimeRecords.SetCurrentLine(currentUdo.EmployeeTimeRecords.Count - 1);
                            SetEmployeeData(currentUdo, EmplId, parentBaseLine, "");
                        }

                        CalcHeaderTimes(form, currentUdo);
                        (currentUdo as UIUDOBean).LoadToForm(form);
                    }
                }

                if (cflEvent.ChooseFromListUID == "cflTeam")
                {
                    if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                    {
                        ITeam team =
                            (ITeam) UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otTeam);
                        // Only the first selected team is used.
                        team.GetByKey(cflEvent.SelectedObjects.GetValue("Code", 0) as string);

                        IOperationTimeRecording currentUdo =
                            (IOperationTimeRecording) UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOtr);
                        (currentUdo as UIUDOBean).LoadFromForm(form);

                        // The team code is shown in udsTeamCde and written to every row added for
                        // the team.
                        form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx = team.U_TeamCode;

                        currentUdo.EmployeeTimeRecords.SetCurrentLine(currentUdo.EmployeeTimeRecords.Count - 1);
                        // The team's chargehand is added first, then each member whose employee id
                        // is non-zero.
                        SetEmployeeData(currentUdo, team.U_TeamChargehandId, parentBaseLine, team.U_TeamCode);

                        for (int i = 0; i < team.Members.Count; i++)
                        {
                            team.Members.SetCurrentLine(i);
                            if (team.Members.U_EmpId != 0)
                            {
                                currentUdo.EmployeeTimeRecords.SetCurrentLine(currentUdo.EmployeeTimeRecords.Count - 1);
                                SetEmployeeData(currentUdo, team.Members.U_EmpId, parentBaseLine, team.U_TeamCode);
                            }
                        }

                        CalcHeaderTimes(form, currentUdo);
                        (currentUdo as UIUDOBean).LoadToForm(form);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the current row and calls Add, so the caller must first position on the last row.
        /// Both dates get the company date and both times get MinValue, so times stay unset until
        /// entered.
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
            // Clears the dates and times on the row that is current after Add, so it starts
            // without the company date.
            udo.EmployeeTimeRecords.U_DateFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_DateTo = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TimeTo = DateTime.MinValue;
        }

        /// <summary>
        /// Only forms of type DORBEFEN_EmplTimeRec are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var condition = itemEvent.FormTypeEx == "DORBEFEN_EmplTimeRec";
            return condition;
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built on Environment.CurrentDirectory, so it depends on the
            // process working directory.
            formresizer =
                new FormResizeInfo(
                    System.IO.Path.Combine(Environment.CurrentDirectory,
                        "UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingEmployeeTimeForm.xml"));
        }
    }
}
