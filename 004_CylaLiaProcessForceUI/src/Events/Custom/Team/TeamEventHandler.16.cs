/*
 * Handles SAP Business One UI item events for the "DORBEFEN_Team" form, where a team's chargehand
 * and member rows are edited. Each handler that changes data creates a new team object from the
 * factory, fills it from the form with LoadFromForm, changes fields and writes it back with
 * LoadToForm, so team data is not held between events. Before the chargehand choose-from-list
 * opens, its conditions are built from the current chargehand's last name. Member name pickers
 * switch between single and multi-select lists depending on the row. Resizing runs through a
 * restore-adjust helper and a resizer built from the form's XML file.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Employee.ProductionGroup;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Bound to the team form type; HandleEvent repeats the same form type check for each item
    /// event.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // Only changes to these items trigger the load-and-write-back in OnValidateAfter.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // Both resize objects must exist before the first resize event, since
            // OnFormResizeAfter uses them without null checks.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Pressing the link arrow in a name column is redirected to a linked click on the employee
        /// ID cell of the same row, so the link opens from the employee ID.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                Matrix mtx = (Matrix)itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific;
                mtx.Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked, 0);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // "Load" acts as a countdown: while above zero, each matrix load event is
                // cancelled and the counter drops by one, so "2" suppresses the next two loads and
                // "0" lets them through. A missing data source or a non-numeric value lands in the
                // empty catch, and the load goes ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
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

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Conditions are set just before the list opens, from the chargehand ID currently on
            // the form.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(this.CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                Matrix mtx = form.Items.Item("teamMemMtx").Specific as Matrix;
                SAPbouiCOM.Column column1 = mtx.Columns.Item("fstNamCol");
                SAPbouiCOM.Column column2 = mtx.Columns.Item("lstNamCol");

                // Only the row whose number equals the member count gets the multi-select lists;
                // with 3 members, row 3 allows picking several employees, rows 1 and 2 one each.
                if (itemEvent.Row == team.Members.Count)
                {
                    column1.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    column2.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    column1.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    column2.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }
                // Aliases are set in both branches so the chosen list's firstName and lastName
                // fields fill these columns.
                column1.ChooseFromListAlias = "firstName";
                column2.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the value actually changed and the item is one of the three listed in
            // the constructor.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;

                ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (itemEvent.ItemUID == "chhFulBox")
                {
                    // Clearing the chargehand name box also resets the stored chargehand ID to 0
                    // before the team is written back.
                    if (string.IsNullOrEmpty(((form.Items.Item("chhFulBox").Specific) as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }
                }
                (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
           
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper flags resizing as disabled, neither it nor the resizer runs.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The resizer runs only for a visible form; the helper above still sees every resize.
            if (form.Visible)
            {
                formresizer.Resize( ref form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            DataTable dt = cfl.SelectedObjects;

            if (dt != null)
            {
                if (cfl.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // Only the first selected row is used, even if several employees were picked.
                    int idCell = Convert.ToInt32(dt.GetValue("empID", 0));

                    Form form = itemEvent.CurrentForm;

                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    team.U_TeamChargehandId = idCell;
                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                    // Conditions are cleared after a selection; OnChooseFromListBefore builds them
                    // again on the next open.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                    // A change on an existing team moves the form to update mode; add mode is left
                    // as is.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else
                    if (cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME" || cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    Form form = itemEvent.CurrentForm;

                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        int idRow = Convert.ToInt32(dt.GetValue("empID", i));

                        if (i == 0)
                        {
                            (team.Members as CylaLia.ProcessForce.API.Core.IUDOChildBean).SetCurrentLine(cfl.Row - 1 + i);
                        }
                        else
                        {
                            (team.Members as CylaLia.ProcessForce.API.Core.IUDOChildBean).Add();
                        }

                        DateTime currentTime = DateTime.Now;
                        // Every written line gets the header's team code along with the chosen
                        // employee ID.
                        team.Members.U_TeamCode = team.U_TeamCode;
                        team.Members.U_EmpId = idRow;
                    }
                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // As with the chargehand, an existing team is moved to update mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            
        }

        /// <summary>
        /// Clears the three chargehand name data sources on a form status change; if any of them is
        /// missing, the empty catch skips the rest.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Accepts the event only for this form type.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_Team";

            return result;
        }

        /// <summary>
        /// If the chargehand box has a value and the last name lookup returns text, the list is
        /// filtered to lastName equal to that name; otherwise it falls back to lastName not null.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            // The Conditions object is created directly from its COM class ID.
            SAPbouiCOM.Conditions conditions = (SAPbouiCOM.Conditions)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string employeeLastName = this.GetEmployeeLastName(employeeId);

                if (!string.IsNullOrEmpty(employeeLastName))
                {
                    SAPbouiCOM.Condition lastNamecondition = conditions.Add();
                    lastNamecondition.BracketOpenNum = 1;
                    lastNamecondition.Alias = "lastName";
                    lastNamecondition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    lastNamecondition.CondVal = employeeLastName;
                    lastNamecondition.BracketCloseNum = 1;
                    // Returns early so the fallback condition below is not added as well.
                    return conditions;
                }
            }
            SAPbouiCOM.Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "lastName";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
            condition.BracketCloseNum = 1;
            return conditions;
        }

        /// <summary>
        /// Any failure in the lookup, such as a missing key, returns an empty string instead of
        /// throwing.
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
        /// An empty result from here makes CreateConditionsForChargehandFullName use the not-null
        /// fallback.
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
        /// Passes the code to SchedulingTools with an empty first argument.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }
        
        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current working directory, so it
            // depends on where the application was started.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo($"{Environment.CurrentDirectory}\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
