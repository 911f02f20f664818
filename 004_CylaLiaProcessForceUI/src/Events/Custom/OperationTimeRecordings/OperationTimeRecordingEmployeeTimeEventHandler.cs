/*
 * Drives a form for entering the employee time rows of one parent document line and writes them
 * back into the parent form's document. Each handler builds a document object from the form with
 * LoadFromForm, changes it, and pushes it back with LoadToForm. The form's user data sources carry
 * the shared state, such as the parent line number in BaseLine and the parent form's UID in
 * udsOwnFrm. CalcHeaderTimes recomputes the overall span and duration after validation,
 * activation, choose-from-list picks and recalculation. Saving replaces the parent line's employee
 * rows in the document kept under ParentFormUdoKey, can overwrite that line's times, reloads the
 * parent form and closes this one.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Utility.Tools.Configuration;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Registered under the same form type that HandleEvent checks, so the overrides below only run
    /// for this form.
    /// </summary>
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    class OperationTimeRecordingEmployeeTimeEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingEmployeeTimeEventHandler()
        {
            // Starts with an empty list, so no control on this form is marked for validation here.
            validatingControls = new List<string>();
            // The resize layout is read once, when the handler is built, and reused on every
            // resize event.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "lnkResCode")
            {
                // Suppresses the default link handling so that only the master data form opened
                // below is shown.
                SetBubbleEvent(false);

                var udoKey = form.DataSources.UserDataSources.Item("ResCode").ValueEx;

                // Turns the value shown in ResCode into the record key by looking it up in
                // U_RscCode of the resource table. An empty result means nothing matched, and then
                // no form is opened.
                udoKey = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_ORSC", "U_RscCode", udoKey);
                if (!string.IsNullOrEmpty(udoKey))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", udoKey, API.Core.ObjectTypes.Resource, false);
                }
            }

            if (itemEvent.ItemUID == "lnkTeamCde")
            {
                // Works the same way as the resource link, but for the team code held in
                // udsTeamCde.
                SetBubbleEvent(false);

                var udoKey = form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx;

                udoKey = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OTEM", "U_TeamCode", udoKey);
                if (!string.IsNullOrEmpty(udoKey))
                {
                    
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_19", udoKey, API.Core.ObjectTypes.Team, false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Uses the Load data source as a counter of matrix loads to skip. For example, "2" blocks
        /// this load and becomes "1", the next load drops it to "0", and after that loads go
        /// through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

                try
                {
                    var fixedLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (fixedLoad > 0)
                    {
                        SetBubbleEvent(false);

                        form.DataSources.UserDataSources.Item("Load").Value = (fixedLoad - 1).ToString();
                    }
                }
                catch
                {
                }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "btnSave")
            {
                var udoTarget = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
                var udoSource = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
                // udoSource holds the rows as edited on this form. The parent document that
                // receives them is fetched next.
                udoSource.LoadFromForm(form);

                udoTarget = FormDataHolder.GetResource(form.UniqueID, "ParentFormUdoKey") as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;

                // BaseLine is the parent line these employee rows belong to. int.Parse throws if
                // the field is empty or not a number.
                var parentBaseLine = int.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);
                // Walks backwards so that deleting a row does not shift the rows still to be
                // checked. Only rows that have an employee and belong to this base line are
                // removed; rows of other lines stay.
                for (var i = udoTarget.EmployeeTimeRecords.Count - 1; i >= 0; i--)
                {
                    udoTarget.EmployeeTimeRecords.SetCurrentLine(i);
                    if (udoTarget.EmployeeTimeRecords.U_EmplID > 0 && udoTarget.EmployeeTimeRecords.U_BaseLine == parentBaseLine)
                    {
                        udoTarget.EmployeeTimeRecords.DelRowAtPos(i);
                    }
                }

                foreach (var emp in udoSource.EmployeeTimeRecords)
                {
                    if (emp.U_EmplID > 0)
                    {
                        // Each copy fills the last row and then calls Add, so the collection
                        // always keeps a trailing row to write the next copy into.
                        udoTarget.EmployeeTimeRecords.SetCurrentLine(udoTarget.EmployeeTimeRecords.Count - 1);
                        udoTarget.EmployeeTimeRecords.U_BaseLine = emp.U_BaseLine;
                        udoTarget.EmployeeTimeRecords.U_DateFrom = emp.U_DateFrom;
                        udoTarget.EmployeeTimeRecords.U_DateTo = emp.U_DateTo;
                        udoTarget.EmployeeTimeRecords.U_EmplID = emp.U_EmplID;
                        udoTarget.EmployeeTimeRecords.U_TimeFrom = emp.U_TimeFrom;
                        udoTarget.EmployeeTimeRecords.U_TimeTo = emp.U_TimeTo;
                        udoTarget.EmployeeTimeRecords.U_TeamCode = emp.U_TeamCode;
                        udoTarget.EmployeeTimeRecords.Add();
                    }
                }

                // Only the value "Y" copies the employee span back onto the parent line.
                var sveHeader = form.DataSources.UserDataSources.Item("SveResTme").ValueEx;

                if (!string.IsNullOrEmpty(sveHeader) && sveHeader == "Y")
                {
                    var emplFrom = udoSource.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderBy(emp => emp.WorkStart).FirstOrDefault();
                    var emplTo = udoSource.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderByDescending(emp => emp.WorkEnd).FirstOrDefault();

                    // As in CalcHeaderTimes, the times are copied only when some row has an
                    // employee and both extremes are entered; otherwise the line keeps its own.
                    if (emplFrom != null && emplTo != null && emplFrom.WorkStart != DateTime.MinValue && emplTo.WorkEnd != DateTime.MinValue)
                    {
                        udoTarget.Lines.SetCurrentLine(parentBaseLine - 1);

                        udoTarget.Lines.U_StartDate = emplFrom.WorkStart;
                        udoTarget.Lines.U_StartTime = emplFrom.WorkStart;

                        udoTarget.Lines.U_EndDate = emplTo.WorkEnd;
                        udoTarget.Lines.U_EndTime = emplTo.WorkEnd;

                        // Working hours come from the helper's total over the edited rows, not
                        // from the gap between start and end.
                        udoTarget.Lines.U_WorkingHours = OperationTimeRecordingHelper.CalcTotalWorkTime(udoSource);
                    }
                }

                // udsOwnFrm holds the UID of the form that opened this one. The merged document is
                // loaded into that form before this form closes.
                var ownKey = form.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx;

                var ownForm = Core.Connection.ConnectionHolder.Application.Forms.Item(ownKey);

                udoTarget.LoadToForm(ownForm);

                form.Close();
                return;
            }

            if (itemEvent.ItemUID == "btnRecalc")
            {
                // Redrawing is suspended while the form is rebuilt. The finally block turns it
                // back on even if loading fails.
                form.Freeze(true);
                try
                {
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
                    udo.LoadFromForm(form);

                    // A false result means there were no usable start and end times. The user gets
                    // an error, but the form is still reloaded from the document.
                    if (!CalcHeaderTimes(form, udo))
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationTimeRecording_AllDatesHasToBeFilled"),
                                BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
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
        /// Sets the total date/time fields from the earliest WorkStart and the latest WorkEnd among
        /// rows that have an employee, and returns true. If there is no such row, or either time is
        /// unset, it clears those fields and returns false.
        /// </summary>
        private static bool CalcHeaderTimes(Form form, IOperationTimeRecording udo)
        {
            var firstEmployee = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderBy(emp => emp.WorkStart).FirstOrDefault();
            var lastEmployee = udo.EmployeeTimeRecords.Where(em => em.U_EmplID > 0).OrderByDescending(emp => emp.WorkEnd).FirstOrDefault();

            form.Freeze(true);
            try
            {
                if (firstEmployee != null && lastEmployee != null && firstEmployee.WorkStart != DateTime.MinValue && lastEmployee.WorkEnd != DateTime.MinValue)
                {
                    // The bridge object formats dates in the company's display format. It is
                    // released in the finally block, even if formatting throws.
                    var sbo = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoBridge) as SBObob;
                    try
                    {
                        // Format_DateToString returns a recordset, and its first field holds the
                        // formatted date text.
                        form.DataSources.UserDataSources.Item("TotDteFr").ValueEx = sbo.Format_DateToString(firstEmployee.WorkStart).Fields.Item(0).Value;
                        // Times use the configured time format of the default configuration entry.
                        form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx = firstEmployee.WorkStart.ToString(ConfigurationHolder.Configuration[string.Empty].TimeFormat);
                        form.DataSources.UserDataSources.Item("TotDteTo").ValueEx = sbo.Format_DateToString(lastEmployee.WorkEnd).Fields.Item(0).Value;
                        form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx = lastEmployee.WorkEnd.ToString(ConfigurationHolder.Configuration[string.Empty].TimeFormat);


                        TimeSpan workSpan = CylaLia.ProcessForce.API.Documents.OperationTimeRecording.OperationTimeRecordingHelper.CalcTotalWorkTime(udo);

                        // Whole days are folded into hours so durations over a day stay readable.
                        // For example, 1 day, 2 h, 5 min and 3 s gives "26:05:03".
                        var stringRepresentation = string.Format("{0}:{1:D2}:{2:D2}", (workSpan.Days * 24 + workSpan.Hours), workSpan.Minutes, workSpan.Seconds);

                        form.DataSources.UserDataSources.Item("TotDur").ValueEx = stringRepresentation;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sbo);
                    }

                    return true;
                }
                else
                {
                    // The totals are blanked so that values from an earlier, complete set of rows
                    // do not stay on screen.
                    form.DataSources.UserDataSources.Item("TotDteFr").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotTmeFr").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotDteTo").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotTmeTo").ValueEx = "";
                    form.DataSources.UserDataSources.Item("TotDur").ValueEx = "";
                }

                return false;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Any field change recalculates the totals. Failures are shown in the status bar and
        /// registered instead of being thrown.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
                udo.LoadFromForm(form);
                // The result is ignored, so incomplete times simply leave the totals blank without
                // an error message.
                CalcHeaderTimes(form, udo);

                udo.LoadToForm(form);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Recalculates the totals whenever the form gains focus. It does not reload the form from
        /// the document, so only the total fields change.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
            udo.LoadFromForm(form);
            CalcHeaderTimes(form, udo);
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is looked up by the event's UID. Hidden forms are skipped, so the layout is
            // only applied to a visible form.
            var form = application.Forms.Item(itemEvent.FormUID);
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            form.Freeze(true);
            // Parsed before the try block, so an invalid BaseLine throws while the form is still
            // frozen.
            var parentBaseLine = int.Parse(form.DataSources.UserDataSources.Item("BaseLine").ValueEx);
            try
            {
                var cfl = itemEvent.CFL_Event;

                if (cfl.ChooseFromListUID == "cflEmplFN" || cfl.ChooseFromListUID == "cflEmplLN")
                {
                    if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                    {
                        var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
                        udo.LoadFromForm(form);

                        for (var i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            // empID is read as an integer. A different column type would make this
                            // cast fail.
                            var emplId = (int)cfl.SelectedObjects.GetValue("empID", i);

                            // The event row counts from one, so the choice was made on the last
                            // matrix row when it equals the row count. For example, with 3 rows,
                            // picking on row 3 fills index 2 and appends a new row.
                            var addNewRow = itemEvent.Row == udo.EmployeeTimeRecords.Count;
                            udo.EmployeeTimeRecords.SetCurrentLine(itemEvent.Row - 1);
                            SetEmployeeData(udo, emplId, parentBaseLine, "", addNewRow);
                        }

                        CalcHeaderTimes(form, udo);
                        udo.LoadToForm(form);
                    }
                }
                if (cfl.ChooseFromListUID == "cflTeam")
                {
                    if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                    {
                        var team = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                        // Only the first selected team is loaded, whatever the number of rows
                        // chosen.
                        team.GetByKey(cfl.SelectedObjects.GetValue("Code", 0) as string);

                        var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
                        udo.LoadFromForm(form);
                        // Shows the chosen team's code in the header field that the team link
                        // button reads.
                        form.DataSources.UserDataSources.Item("udsTeamCde").ValueEx = team.U_TeamCode;

                        udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);
                        // The chargehand fills the trailing row, so a new placeholder is always
                        // added after it.
                        var addNewRow = true;
                        SetEmployeeData(udo, team.U_TeamChargehandId, parentBaseLine, team.U_TeamCode, addNewRow);

                        // Each member with a non-zero employee id fills the current trailing row
                        // and appends another, placing members after the chargehand and stamping
                        // them with the team code.
                        for (var i = 0; i < team.Members.Count; i++)
                        {
                            team.Members.SetCurrentLine(i);

                            if (team.Members.U_EmpId != 0)
                            {
                                udo.EmployeeTimeRecords.SetCurrentLine(udo.EmployeeTimeRecords.Count - 1);

                                SetEmployeeData(udo, team.Members.U_EmpId, parentBaseLine, team.U_TeamCode, true);
                            }
                        }

                        CalcHeaderTimes(form, udo);

                        udo.LoadToForm(form);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the current employee row for the given base line. Both dates are set to the
        /// company date and both times are cleared, so the row starts without usable start and end
        /// times.
        /// </summary>
        private static void SetEmployeeData(CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording udo, int emplId, int parentBaseLine, string teamCode, bool addNewRow)
        {
            udo.EmployeeTimeRecords.U_EmplID = emplId;
            udo.EmployeeTimeRecords.U_BaseLine = parentBaseLine;
            udo.EmployeeTimeRecords.U_DateFrom = Core.Connection.ConnectionHolder.GetCompanyDate(); ;
            udo.EmployeeTimeRecords.U_TimeFrom = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_DateTo = Core.Connection.ConnectionHolder.GetCompanyDate(); ;
            udo.EmployeeTimeRecords.U_TimeTo = DateTime.MinValue;
            udo.EmployeeTimeRecords.U_TeamCode = teamCode;

            // After Add, the new row's dates and times are reset to MinValue, so the placeholder
            // row carries no dates.
            if (addNewRow)
            {
                udo.EmployeeTimeRecords.Add();
                udo.EmployeeTimeRecords.U_DateFrom = DateTime.MinValue;
                udo.EmployeeTimeRecords.U_TimeFrom = DateTime.MinValue;
                udo.EmployeeTimeRecords.U_DateTo = DateTime.MinValue;
                udo.EmployeeTimeRecords.U_TimeTo = DateTime.MinValue;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type are handled. Any other form is passed over.
            return itemEvent.FormTypeEx == "DORBEFEN_EmplTimeRec";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file is resolved against the process's current directory, not the
            // assembly location.
            formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingEmployeeTimeForm.xml"));
        }

        /// <summary>
        /// Works like the overload above with addNewRow set to true: it fills the current row,
        /// always appends one, and clears that new row's dates and times.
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
    }
}
