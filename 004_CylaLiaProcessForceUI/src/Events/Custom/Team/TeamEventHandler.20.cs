/*
 * Handles the team form's UI events in SAP Business One (form type "DORBEFEN_Team"): choosing a
 * chargehand, choosing team members in the matrix, validating edits, opening employee links and
 * resizing. Most data handlers follow one pattern: build an ITeam document from the form with
 * LoadFromForm, change it, then write it back with LoadToForm, so the form's data is the only
 * state they share. Chargehand lookups narrow the chargehand list before it opens, and the list's
 * After handler clears that filter again. Resizing depends on the restore helper and the
 * XML-driven resizer that the constructor creates.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Globalization;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Windows;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, so both must change together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]
    [Log]
    internal class TeamEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // OnValidateAfter reloads the team document only when one of these item ids changes.
            itemsToValidate = new System.Collections.Generic.List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");

            // The resizer and restore helper must exist before the first resize event, since
            // OnFormResizeAfter uses both without a null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // A link click on a name column is redirected to the employee id column in the same
            // row, so the linked object opened is the one behind that id.
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                Matrix matrix = itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix;
                Column colLink = matrix.Columns.Item("empIdCol");
                var cell = colLink.Cells.Item(itemEvent.Row);
                cell.Click(BoCellClickType.ct_Linked, 0);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a counter: while it is positive, each
                // matrix load event is blocked and the counter goes down by one, e.g. 2 blocks the
                // next two loads. A missing source or a non-numeric value throws, and the
                // exception is swallowed so the event goes ahead.
                int horScrl = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (horScrl > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (horScrl - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                ITeam team = Factory.UdoFactoryClass.CreateDocument(ObjectTypes.TeamObject) as ITeam;
                (team as UIUDOBean).LoadFromForm(form);
                // Filters the chargehand list by the current chargehand's last name before the
                // list opens; see CreateConditionsForChargehandFullName.
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ITeam team = Factory.UdoFactoryClass.CreateDocument(ObjectTypes.TeamObject) as ITeam;
                (team as UIUDOBean).LoadFromForm(form);

                Matrix matrix = form.Items.Item("teamMemMtx").Specific as Matrix;
                Column colFirstNameLink = matrix.Columns.Item("fstNamCol");
                Column colLastNameLink = matrix.Columns.Item("lstNamCol");
                // On the row whose number equals Members.Count, multi-select lists are attached so
                // several employees can be picked at once; other rows get single-select lists.
                // With 3 members, row 3 gets the multi lists and rows 1 and 2 the single ones.
                if (itemEvent.Row == team.Members.Count)
                {
                    colFirstNameLink.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    colLastNameLink.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    colFirstNameLink.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    colLastNameLink.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }

                // Both columns copy the chosen employee's name field, whichever list is attached.
                colFirstNameLink.ChooseFromListAlias = "firstName";
                colLastNameLink.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                ITeam team = Factory.UdoFactoryClass.CreateDocument(ObjectTypes.TeamObject) as ITeam;
                (team as UIUDOBean).LoadFromForm(form);
                // Emptying the chargehand name box resets the stored id to 0; otherwise the old
                // chargehand id would be written back with the blank name.
                if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                {
                    team.U_TeamChargehandId = 0;
                }
                (team as UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Skips resize handling while the restore helper has events turned off after its own
            // resize.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // Layout is recalculated only for a visible form.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            var dataTable = chooseFromListEvent.SelectedObjects;
            if (dataTable != null)
            {
                if (chooseFromListEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // Only the first selected row is used for the chargehand.
                    var employeeId = Convert.ToInt32(dataTable.GetValue("empID", 0));
                    Form form = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(ObjectTypes.TeamObject) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    team.U_TeamChargehandId = employeeId;
                    (team as UIUDOBean).LoadToForm(form);
                    // Removes the last-name filter so it does not stay on the list;
                    // OnChooseFromListBefore builds it again on each opening.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                    // Marks the record as changed, but never switches a form in add mode out of
                    // add mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || chooseFromListEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" || chooseFromListEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || chooseFromListEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(ObjectTypes.TeamObject) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        var empId = Convert.ToInt32(dataTable.GetValue("empID", i));
                        if (i == 0)
                        {
                            team.Members.SetCurrentLine(chooseFromListEvent.Row - 1 + i);
                        }
                        else
                        {
                            team.Members.Add();
                        }
                        // Each member line written here gets the header's team code.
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

        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                // Clears the three chargehand name user data sources when the form status changes.
                // A missing source throws, and the exception is swallowed.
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
            // Accepts only events from forms of this type.
            return itemEvent.FormTypeEx == "DORBEFEN_Team";
        }

        /// <summary>
        /// Builds the chargehand list filter. When the name box has text and the employee's last
        /// name is found, the filter is lastName equal to that name; otherwise it is lastName not
        /// null, which leaves every employee with a last name in the list.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            Conditions conditions = new Conditions();
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastName = GetEmployeeLastName(employeeId);
                // An empty result here covers both a blank last name and a failed lookup, since
                // GetEmployeeLastName returns "" on any exception.
                if (!string.IsNullOrEmpty(lastName))
                {
                    var condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = lastName;
                    condition.BracketCloseNum = 1;
                    return conditions;
                }
            }
            var condition1 = conditions.Add();
            condition1.BracketOpenNum = 1;
            condition1.Alias = "lastName";
            condition1.Operation = BoConditionOperation.co_NOT_NULL;
            condition1.BracketCloseNum = 1;
            return conditions;
        }

        /// <summary>
        /// Returns "" on any exception from the lookup, including a missing "firstName" key.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData("", employeeId)["firstName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns "" on any exception, which makes the chargehand filter fall back to the not-null
        /// condition.
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData("", employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            // Forwards the shift code to SchedulingTools together with an empty first argument.
            return CylaLia.ProcessForce.API.Tools.SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current working directory, so a
            // different working directory makes it resolve to another location.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
