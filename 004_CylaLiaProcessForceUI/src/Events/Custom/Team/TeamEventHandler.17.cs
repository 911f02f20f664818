/*
 * Handles SAP Business One UI events for the DORBEFEN_Team form, which edits a team with a
 * chargehand and a matrix of member rows. Most handlers make the same round trip: they build an
 * empty Team document through the UDO factory, fill it from the form with LoadFromForm, change
 * fields, and write it back with LoadToForm, so no document state is kept between events. A
 * choose-from-list pick either sets the chargehand id or fills member rows. Before the list opens,
 * the picker handler chooses single- or multi-select name lists and the before-handler narrows the
 * chargehand list by last name. Resizing runs through a FormRestoreAdjustHelper and a
 * FormResizeInfo built from the form's XML layout.
 */
using System;
using System.Collections.Generic;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Documents.Shifts;

using SAPbobsCOM;
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler() : base()
        {
            // Item UIDs whose validate-after event triggers the load/write-back round trip in
            // OnValidateAfter; other items are ignored there.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");

            // The resizer must exist before OnFormResizeAfter calls Resize;
            // InitializeFormResizeInfo rethrows, so a layout file that cannot be loaded makes
            // construction fail.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A link click on either name column is redirected to a linked click on the empID
                // cell of the same row, so the name opens the same linked record as the id column.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    (((itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol")).Cells.Item(itemEvent.Row) as Cell).Click(BoCellClickType.ct_Linked, 0);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                //Changing Row data
                try
                {
                    // The "Load" user data source works as a countdown of matrix load events to
                    // cancel. For example, a value of "2" cancels the first event and stores "1",
                    // cancels the second and stores "0", and lets the third run. A missing or
                    // non-numeric value is swallowed by the inner catch, and the load then
                    // proceeds.
                    int LoadState = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (LoadState > 0)
                    {
                        // Setting bubble to false stops the platform's default handling of this
                        // matrix load.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (LoadState - 1).ToString();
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

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The document is filled from the form so that U_TeamChargehandId reflects
                    // what is currently on screen, not what is saved.
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // The filter is applied just before the list opens. OnChooseFromListAfter
                    // clears it again with SetConditions(null) once a pick is made.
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
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    Matrix matrix = form.Items.Item("teamMemMtx").Specific as Matrix;

                    Column firstNameColumn = matrix.Columns.Item("fstNamCol");
                    Column lastNameColumn = matrix.Columns.Item("lstNamCol");

                    // Matrix rows are 1-based, so Row equal to the member count is the last member
                    // line, which gets the multi-select lists so several employees can be added at
                    // once. With 3 members, clicking row 3 uses the _MULTI lists, while rows 1 and
                    // 2 use the single ones.
                    if (itemEvent.Row == team.Members.Count)
                    {
                        firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }

                    // Aliases are set on every click because the list UID has just been switched.
                    firstNameColumn.ChooseFromListAlias = "firstName";
                    lastNameColumn.ChooseFromListAlias = "lastName";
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
                // The ItemChanged check skips the round trip when focus leaves an item without an
                // edit.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // Clearing the chargehand name also resets the id to 0. Otherwise the old id
                    // would be written back to the form by LoadToForm.
                    if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                        team.U_TeamChargehandId = 0;

                    (team as UIUDOBean).LoadToForm(form);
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
                // While the helper has disabled post-resize handling, both the restore adjustment
                // and the item repositioning are skipped.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // Items are repositioned only when the form is visible, after the helper's
                // restore/maximize adjustment has run.
                if (form.Visible)
                    formresizer.Resize(ref form);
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
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                DataTable dataTable = chooseFromListEvent.SelectedObjects;

                if (dataTable != null)
                {
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is read, so one chargehand is taken even if
                        // several were selected.
                        int teamChargehandId = Convert.ToInt32(dataTable.GetValue("empID", 0));

                        Form form = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);

                        team.U_TeamChargehandId = teamChargehandId;
                        (team as UIUDOBean).LoadToForm(form);
                        // Drops the last-name filter so the next opening starts from what
                        // OnChooseFromListBefore builds then.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                        // A pick on an existing team marks the form as changed so it can be saved;
                        // add mode is left as it is.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (chooseFromListEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                            chooseFromListEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                            chooseFromListEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                            chooseFromListEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form teamForm = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Team) as ITeam;
                        (team as UIUDOBean).LoadFromForm(teamForm);

                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            int teamMemberId = Convert.ToInt32(dataTable.GetValue("empID", i));

                            if (i == 0)
                                team.Members.SetCurrentLine(chooseFromListEvent.Row - 1 + i);
                            else
                                team.Members.Add();

                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = teamMemberId;
                        }

                        (team as UIUDOBean).LoadToForm(teamForm);

                        if (teamForm.Mode != BoFormMode.fm_ADD_MODE)
                            teamForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the three chargehand name data sources when the form status changes; a
                // missing source is swallowed by the inner catch.
                Form form = menuEvent.CurrentForm;

                //Resetting
                try
                {
                    (form.DataSources.UserDataSources.Item("ChhFrNmDS") as UserDataSource).ValueEx = String.Empty;
                    (form.DataSources.UserDataSources.Item("ChhLsNmDS") as UserDataSource).ValueEx = String.Empty;
                    (form.DataSources.UserDataSources.Item("ChhFlNmDS") as UserDataSource).ValueEx = String.Empty;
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
                // This handler reacts only to forms of type DORBEFEN_Team.
                return (itemEvent.FormTypeEx == "DORBEFEN_Team");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            // If the chargehand box has text and the stored employee's last name resolves, the
            // list is limited to that exact last name. Otherwise it falls back to a
            // last-name-not-null condition, so this method never returns empty conditions. For
            // example, an id of 0 or a failed lookup gives an empty last name, which leads to the
            // not-null filter.
            Conditions conditions = new Conditions();

            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastName = GetEmployeeLastName(employeeId);

                if (!string.IsNullOrEmpty(lastName))
                {
                    Condition condition = conditions.Add();
                    // Each single condition is wrapped in one pair of brackets.
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = lastName;
                    condition.BracketCloseNum = 1;

                    return conditions;
                }
            }

            Condition condition2 = conditions.Add();
            condition2.BracketOpenNum = 1;
            condition2.Alias = "lastName";
            condition2.Operation = BoConditionOperation.co_NOT_NULL;
            condition2.BracketCloseNum = 1;

            return conditions;
        }

        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                // Reads a field from the dictionary returned by EmployeeTools. Any exception,
                // including a missing key, becomes an empty string.
                return EmployeeTools.GetEmployeeData(String.Empty, employeeId)["firstName"];
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                // The same lookup as for the first name. CreateConditionsForChargehandFullName
                // treats the empty-string result as "no name found."
                return EmployeeTools.GetEmployeeData(String.Empty, employeeId)["lastName"];
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            // Passes straight through to SchedulingTools, with an empty string as its first
            // argument.
            return SchedulingTools.GetShiftTableCode(String.Empty, shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is relative to the process's current directory, so the XML file
                // must be found there at construction time.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
