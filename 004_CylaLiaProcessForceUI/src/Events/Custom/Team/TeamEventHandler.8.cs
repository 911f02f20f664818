/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_Team, which hold a chargehand box
 * and a matrix of team members. Most handlers follow one pattern: create an empty ITeam through
 * the UDO factory, fill it from the form with LoadFromForm, change its fields, and write it back
 * with LoadToForm, so the form itself is the only state shared between events. Picker clicks
 * choose which choose-from-list the name columns use before the list opens, and the after-choose
 * handler writes the selected employee ids into the team. Resizing goes through a
 * FormRestoreAdjustHelper and a FormResizeInfo read from the form XML in the constructor.
 */
using CylaLia.Core;
using CylaLia.Core.DB;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Database.Scheduling;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // Only these item UIDs cause OnValidateAfter to run its load-and-write-back round
            // trip.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // formresizer must exist before OnFormResizeAfter calls Resize on it, so it is built
            // here rather than on first use.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// A link press on either name column is passed on as a linked click on the empIdCol cell
        /// of the same row, so the name columns open the same linked object as the employee id
        /// column.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(
                        itemEvent.Row).Click(BoCellClickType.ct_Linked);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source works as a counter of matrix loads to suppress.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            try
            {
                form = itemEvent.CurrentForm;
                try
                {
                    int i = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // Each load seen while the counter is above zero is cancelled and the counter
                    // drops by one; a value of 2 blocks the next two loads and lets the third
                    // through. If the data source is missing or its value is not a number, the
                    // inner catch leaves the counter and the event alone.
                    if (i > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // The team is loaded from the form just before the list opens, so the filter uses
                // the chargehand id currently shown rather than a saved one.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Team) as ITeam;
                    ((API.Core.UIUDOBean)team).LoadFromForm(form);
                    // With text in chhFulBox and a last name found for that id, the list is
                    // limited to that last name; in every other case it shows any employee whose
                    // lastName is not null.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Team) as ITeam;
                    ((API.Core.UIUDOBean)team).LoadFromForm(form);

                    Matrix oMatrix = (Matrix)form.Items.Item("teamMemMtx").Specific;

                    SAPbouiCOM.Column fnCol = oMatrix.Columns.Item("fstNamCol");
                    SAPbouiCOM.Column lnCol = oMatrix.Columns.Item("lstNamCol");

                    // A click on the row whose number equals the member count, for example row 3
                    // with three members, attaches the _MULTI lists; every other row gets the
                    // single lists. OnChooseFromListAfter adds a member line for each selection
                    // beyond the first, so several employees can be taken on that row.
                    if (itemEvent.Row == team.Members.Count)
                    {
                        fnCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        lnCol.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        fnCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        lnCol.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }
                    // The aliases tie each column to the firstName and lastName fields of the
                    // chosen record.
                    fnCol.ChooseFromListAlias = "firstName";
                    lnCol.ChooseFromListAlias = "lastName";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Changes in other items, and validations where nothing changed, are ignored.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form _form = itemEvent.CurrentForm;
                    var team = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Team) as ITeam;
                    ((API.Core.UIUDOBean)team).LoadFromForm(_form);

                    // Clearing chhFulBox also resets U_TeamChargehandId to 0, so the stored id
                    // does not outlive the name that was removed; LoadToForm then writes the
                    // cleared id back to the form.
                    if (itemEvent.ItemUID == "chhFulBox" && String.IsNullOrEmpty((_form.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }

                    ((API.Core.UIUDOBean)team).LoadToForm(_form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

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

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's DisableEventAfterResize flag is set, the handler returns
                // before any layout work.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                Form form = itemEvent.CurrentForm;
                // The helper sees the event before the layout is applied, and the layout is
                // applied only while the form is visible.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                IChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                var _dtResult = cflEvent.SelectedObjects;

                if (_dtResult != null)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is read for the chargehand, even when
                        // several rows come back.
                        int empId = Convert.ToInt32(_dtResult.GetValue("empID", 0));
                        Form form = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Team) as ITeam;
                        ((API.Core.UIUDOBean)team).LoadFromForm(form);
                        team.U_TeamChargehandId = empId;
                        ((API.Core.UIUDOBean)team).LoadToForm(form);
                        
                        // The conditions are removed after the choice, so the list is not left
                        // filtered; OnChooseFromListBefore builds them again before the next
                        // opening.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                        // A form in add mode stays in add mode; otherwise it is switched to update
                        // mode so the change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                        cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                        cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                        cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form form = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Team) as ITeam;
                        ((API.Core.UIUDOBean)team).LoadFromForm(form);
                        // Example: the list opened on row 3 and two employees were chosen. At i =
                        // 0 the current line is set to 2, which is row 3 minus 1, and that line is
                        // overwritten; at i = 1 a line is added with Members.Add and filled with
                        // the second employee.
                        for (int i = 0; i < _dtResult.Rows.Count; i++)
                        {
                            int empId = Convert.ToInt32(_dtResult.GetValue("empID", i));
                            if (i == 0)
                            {
                                team.Members.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                team.Members.Add();

                            }

                            // Each line written gets the header's team code, so every member line
                            // carries the same U_TeamCode as the team.
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = empId;
                        }
                        ((API.Core.UIUDOBean)team).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// On a form status change the three chargehand name data sources are emptied; if any of
        /// them is missing, the exception is caught and the remaining work of the event is skipped
        /// without error.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;
                try
                {
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This handler answers only for forms of type DORBEFEN_Team.
                return itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a Conditions set with exactly one bracketed condition on lastName, chosen by the
        /// two branches below.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            Conditions _cnds = new Conditions();

            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value)) // ChargeHands
            {
                // GetEmployeeLastName returns an empty string when the lookup fails, which sends
                // control to the fallback condition below.
                string lastName = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(lastName))
                {
                    Condition cnd1 = _cnds.Add();
                    cnd1.BracketOpenNum = 1;
                    cnd1.Alias = "lastName";
                    cnd1.Operation = BoConditionOperation.co_EQUAL;
                    cnd1.CondVal = lastName;
                    cnd1.BracketCloseNum = 1;
                    return _cnds;
                }
            }
            {
                // Fallback used when chhFulBox is empty or no last name was found: co_NOT_NULL on
                // lastName, so any employee whose lastName is not null can be chosen.
                Condition cnd1 = _cnds.Add();
                cnd1.BracketOpenNum = 1;
                cnd1.Alias = "lastName";
                cnd1.Operation = BoConditionOperation.co_NOT_NULL;
                cnd1.BracketCloseNum = 1;
                return _cnds;
            }
        }

        /// <summary>
        /// Reads the employee's data through EmployeeTools with an empty first argument and takes
        /// the firstName entry; any exception, such as a missing key, yields an empty string.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                return EmployeeTools.GetEmployeeData("", employeeId)["firstName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same lookup as GetEmployeeFirstName but takes the lastName entry, again returning an
        /// empty string on any exception.
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                return EmployeeTools.GetEmployeeData("", employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Passes the code to SchedulingTools.GetShiftTableCode with an empty first argument and
        /// returns its result unchanged.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from the process's current directory, so the form layout
                // file is found only when the working directory is the application folder.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
