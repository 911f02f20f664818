/*
 * Handles SAP Business One item and menu events for forms of type "DORBEFEN_Team", which edit a
 * team record with a chargehand and a matrix of member employees. Most handlers follow the same
 * pattern. They create a fresh ITeam through the UDO factory, copy the form into it with
 * LoadFromForm, change fields, then write it back with LoadToForm, so the form itself carries the
 * team data from one event to the next. The choose-from-list before-events set filter conditions
 * or pick single or multi-select lists, and the after-events write the chosen employee IDs into
 * the chargehand field or the member lines. Resize events pass through a restore helper and a
 * resizer built from the form's XML layout.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Service;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Documents.Order;
using CylaLia.ProcessForce.API.Documents.ProductionMachine;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using WindowsForms = System.Windows.Forms;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]

    class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers the three item UIDs whose changes trigger the reload in OnValidateAfter, and
        /// creates the resizer and restore helper that OnFormResizeAfter depends on.
        /// </summary>
        public TeamEventHandler()
        {
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A linked-arrow click on either name column is forwarded to the empIdCol cell of
                // the same row, so the link acts as if it were pressed on the employee ID.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    ((itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row)).Click(BoCellClickType.ct_Linked, 0);
                }
            }
            catch (System.Exception ex)
            {
                // A bare throw rethrows with the original stack trace; the same pattern closes
                // every handler here.
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown. While it is positive, each
                    // matrix load is cancelled and the counter drops by one, so a value of "2"
                    // suppresses the next two loads. An empty or missing value makes Convert or
                    // Item throw, and the inner catch then lets the load run normally.
                    int loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loads > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
                    }
                }
                catch (System.Exception ex)
                { }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Before the chargehand list opens, its conditions are rebuilt from the chargehand
                // ID currently on the form.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    ITeam team = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
                }

            }
            catch (System.Exception ex)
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
                    ITeam team = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);


                    Matrix mtx = form.Items.Item("teamMemMtx").Specific as Matrix;
                    Column firstNameColumn = mtx.Columns.Item("fstNamCol");
                    Column lastNameColumn = mtx.Columns.Item("lstNamCol");
                    // Matrix rows are 1-based, so a row equal to Members.Count is the last member
                    // line. With 3 members, picking on row 3 uses the multi-select lists, which
                    // lets several employees be added from that line; rows 1 and 2 get
                    // single-select lists.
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
                    // The alias names the field of the chosen record that fills the name cell.
                    firstNameColumn.ChooseFromListAlias = "firstName";
                    lastNameColumn.ChooseFromListAlias = "lastName";
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only edited items from itemsToValidate are handled. For these, the team is read
                // from the form and written back, which refreshes fields derived from it.
                if (itemEvent.ItemChanged == true && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // Emptying the chargehand name box also clears the stored chargehand ID by
                    // setting it to 0 before the write-back.
                    if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }


                    (team as UIUDOBean).LoadToForm(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The restore helper can ask for resize handling to be skipped entirely.
                if (formRestoreAdjHelper.DisableEventAfterResize) return;
                Form form = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // Layout is recalculated only for a visible form.
                if (form.Visible)
                    formresizer.Resize(ref form);

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                IChooseFromListEvent cfl_event = itemEvent.CFL_Event;
                DataTable dt = cfl_event.SelectedObjects;
                if (dt != null)
                {
                    if (cfl_event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used, so the chargehand is always a
                        // single employee.
                        int nbr = Convert.ToInt32(dt.GetValue("empID", 0));
                        Form form = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTEAM) as ITeam;

                        (team as UIUDOBean).LoadFromForm(form);
                        team.U_TeamChargehandId = nbr;
                        (team as UIUDOBean).LoadToForm(form);

                        // Removes the filter applied in OnChooseFromListBefore; that handler sets
                        // it again before the next opening.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                        // A change on an existing record moves the form to update mode, while add
                        // mode is kept so a new record is not switched away from adding.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cfl_event.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cfl_event.ChooseFromListUID == "CFL_MEM_LASTNAME" || cfl_event.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cfl_event.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {

                        Form form = itemEvent.CurrentForm;

                        ITeam team = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTEAM) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);

                        // Example: choosing three employees from row 4. When i is 0, line index 3
                        // (the row minus one) becomes current and is overwritten. When i is 1 and
                        // 2, Members.Add appends two new lines. Each line receives the team code
                        // and its employee ID.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            int empId = Convert.ToInt32(dt.GetValue("empID", i));
                            if (i == 0)
                            {
                                team.Members.SetCurrentLine(cfl_event.Row - 1 + i);
                            }
                            else
                            {
                                team.Members.Add();
                            }
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = empId;
                        }

                        (team as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;

                try
                {
                    // On a status change the three chargehand name data sources are emptied.
                    // Errors are swallowed if any of them is missing from the form.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = "";
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = "";
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = "";
                }
                catch (System.Exception ex)
                { }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events are accepted only when the form type matches the same "DORBEFEN_Team"
                // string named in the EnableEvent attribute.
                Boolean isTeamItemEvent = (itemEvent.FormTypeEx == "DORBEFEN_Team");
                return isTeamItemEvent;
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// If the chargehand box has text and the employee's last name is found, the list is
        /// limited to that last name. Otherwise, including when the lookup returns an empty string,
        /// the list shows every record whose last name is not null.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form,int employeeId)
        {
            SAPbouiCOM.Condition condition;
            SAPbouiCOM.Conditions oCons = new SAPbouiCOM.Conditions();

            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastname = GetEmployeeLastName(employeeId);

                if(!string.IsNullOrEmpty(lastname))
                {
                    condition = oCons.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = lastname;
                    condition.BracketCloseNum = 1;

                    return oCons;
                }
            }

            condition = oCons.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "lastName";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
            condition.BracketCloseNum = 1;
            
            return oCons;

        }

        /// <summary>
        /// Reads the firstName entry from the employee data and returns an empty string if the
        /// lookup or the key access throws.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                var empData = EmployeeTools.GetEmployeeData(string.Empty, employeeId);
                return empData["firstName"];
            }
            catch
            { 
                return "";
            }
        }


        /// <summary>
        /// Same as the first-name lookup but for lastName. CreateConditionsForChargehandFullName
        /// treats the empty result as "no filter by name".
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                var empData = EmployeeTools.GetEmployeeData(string.Empty, employeeId);
                return empData["lastName"];
            }
            catch
            { 
                return "";
            }
        }

        /// <summary>
        /// Delegates to SchedulingTools.GetShiftTableCode, passing an empty string as its first
        /// argument.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from Environment.CurrentDirectory, so it resolves
            // against the process working directory rather than the assembly location.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
