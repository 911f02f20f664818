/*
 * Handles the item and menu events for the "DORBEFEN_Team" form, which edits a team with a
 * chargehand and a matrix of members. Most handlers follow one pattern: create an empty team
 * document through the UDO factory, fill it from the form with LoadFromForm, change fields, then
 * write it back with LoadToForm so the form shows the change. Choose-from-list events work in
 * pairs. The before handlers set the list's filter or pick single-select or multi-select lists,
 * and the after handlers copy the chosen employee IDs into the document. Resize events pass
 * through a restore helper and a resizer built from an XML layout file in the constructor.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Menus;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public TeamEventHandler()
        {
            // Only a changed value in one of these three items triggers the reload in
            // OnValidateAfter.
            itemsToValidate = new System.Collections.Generic.List<string>();
            itemsToValidate.Add("teamCodBox");         
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // OnFormResizeAfter uses both the resizer and the restore helper without null checks,
            // so both must be created here.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        #endregion Constructors

        #region Methods

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A click on a name link is passed on as a linked click on the employee ID cell of the
            // same row, so the linked record opens by ID.
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // "Load" counts how many matrix loads to suppress. Each suppressed load lowers it
                // by one, so a value of 2 blocks the next two loads and lets the third through. A
                // missing data source or a non-numeric value throws, the exception is ignored, and
                // the load goes ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // The team is rebuilt from the current form so that
                // CreateConditionsForChargehandFullName receives the chargehand ID as it stands on
                // the form, including unsaved edits.
                var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;
                (team as UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;
                (team as UIUDOBean).LoadFromForm(form);

                var matrix = form.Items.Item("teamMemMtx").Specific as Matrix;

                var fstNamCol = matrix.Columns.Item("fstNamCol");
                var lstNamCol = matrix.Columns.Item("lstNamCol");

                // When the clicked row number equals the member count, the multi-select lists are
                // used. For example, with 3 members, row 3 gets the _MULTI lists and rows 1 and 2
                // get the single ones. Extra selections are then appended as new members in
                // OnChooseFromListAfter.
                if (itemEvent.Row == team.Members.Count)
                {
                    fstNamCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    lstNamCol.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    fstNamCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    lstNamCol.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }

                // Both columns take these aliases whichever lists were assigned above.
                fstNamCol.ChooseFromListAlias = "firstName";
                lstNamCol.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;

                var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;
                (team as UIUDOBean).LoadFromForm(form);

                // Clearing the chargehand name box also resets the stored chargehand ID to 0, so
                // the document does not keep the previous employee.
                if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                    team.U_TeamChargehandId = 0;

                (team as UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper reports resizing as disabled, the event is ignored entirely.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The layout is recalculated only for a visible form.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
            DataTable dt = oCFLEvent.SelectedObjects;

            // A null selection leaves the form unchanged.
            if (dt != null)
            {
                if (oCFLEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // Only the first selected row sets the chargehand.
                    int chhEmpId = Convert.ToInt32((dt.GetValue("empID", 0)));
                    var form = itemEvent.CurrentForm;

                    var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    team.U_TeamChargehandId = chhEmpId;
                    (team as UIUDOBean).LoadToForm(form);

                    // Removes the filter that OnChooseFromListBefore set before the list opened.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                    // The form is marked as changed unless it holds a new record, which must stay
                    // in add mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (oCFLEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || oCFLEvent.ChooseFromListUID == "CFL_MEM_LASTNAME"
                    || oCFLEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || oCFLEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    var memForm = itemEvent.CurrentForm;

                    var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as API.Documents.Team.ITeam;
                    (team as UIUDOBean).LoadFromForm(memForm);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        int memId = Convert.ToInt32((dt.GetValue("empID", i)));

                        if (i == 0)
                            team.Members.SetCurrentLine(oCFLEvent.Row - 1 + i);
                        else
                            team.Members.Add();

                        // Each line written here gets the team's code copied in.
                        team.Members.U_TeamCode = team.U_TeamCode;
                        team.Members.U_EmpId = memId;
                    }
                    (team as UIUDOBean).LoadToForm(memForm);

                    if (memForm.Mode != BoFormMode.fm_ADD_MODE)
                        memForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;

            try
            {
                // The three chargehand name data sources are emptied whenever the form status
                // changes. If any source is missing, the exception stops the remaining assignments
                // and is ignored.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return (itemEvent.FormTypeEx == "DORBEFEN_Team");
        }

        /// <summary>
        /// Builds the chargehand list filter. If the name box has text and a last name is found for
        /// the stored ID, the list is limited to that exact last name. Otherwise it shows every
        /// employee whose last name is not null. An empty box, or an ID whose lookup returns "",
        /// falls through to the second case.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            var conditions = new SAPbouiCOM.Conditions();

            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastName = GetEmployeeLastName(employeeId);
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

            var condition2 = conditions.Add();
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
                // Any exception, including a missing key, yields "", so callers read an empty
                // string as not found.
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData("", employeeId)["firstName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                // Same error handling as the first-name lookup; an empty result makes
                // CreateConditionsForChargehandFullName use its fallback filter.
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData("", employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            return API.Tools.SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout file is found
            // only when the process runs from the expected folder.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }

        #endregion Methods
    }
}
