/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_Team", where a team's chargehand
 * and member matrix are edited through choose-from-list pickers. Most handlers share one round
 * trip: a blank team document is made by the factory, filled from the form with LoadFromForm,
 * changed, and written back with LoadToForm. The chargehand picker is filtered before it opens and
 * its filter is cleared after a pick. Picking on the matrix's last row switches the name columns
 * to multi-select lists so several members can be added at once. A "Load" counter in a user data
 * source can cancel matrix-load events, and resize events are passed to a restore helper and a
 * layout resizer.
 */
#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.DLLExport;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.Tools;
    using System.Collections.Generic;

    [EnableEvent("DORBEFEN_Team")]
    [PostSharp.Patterns.Diagnostics.LogOnException()]
    [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = true)]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // Only value changes on these item UIDs trigger the form-to-document round trip in
            // OnValidateAfter.
            this.itemsToValidate = new List<string>();
            this.itemsToValidate.Add("teamCodBox");
            this.itemsToValidate.Add("chhFulBox");
            this.itemsToValidate.Add("teamMemMtx");
            // The resizer is built here, so formresizer exists before any resize event reaches
            // OnFormResizeAfter.
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A link press on a first- or last-name cell is passed on as a linked click on the
            // empIdCol cell of the same row, so the link action is the one tied to the employee
            // id.
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ((itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row) as SAPbouiCOM.Cell).Click(SAPbouiCOM.BoCellClickType.ct_Linked, 0);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // While the counter is positive, each matrix load is cancelled and the counter
                // goes down by one; for example "2" cancels the next two loads. A missing or
                // non-numeric value throws, the exception is ignored, and the load goes ahead.
                int load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (System.Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // The document is filled from the form so that the filter uses the chargehand id
                // currently on screen, even if it is not saved.
                API.Documents.Team.ITeam team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptTeam)
                    as API.Documents.Team.ITeam;
                (team as API.Core.UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                API.Documents.Team.ITeam team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptTeam)
                    as API.Documents.Team.ITeam;
                (team as API.Core.UIUDOBean).LoadFromForm(form);
                SAPbouiCOM.Matrix matrix = form.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column fstName = matrix.Columns.Item("fstNamCol");
                SAPbouiCOM.Column lstName = matrix.Columns.Item("lstNamCol");

                // This is true when the picker opens on the row whose number equals the member
                // count, e.g. row 3 when there are 3 members. That row gets the multi-select
                // lists; every other row gets the single-select lists.
                if (itemEvent.Row == team.Members.Count)
                {
                    fstName.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    lstName.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    fstName.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    lstName.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }

                // The aliases are set again after every switch of list, so both list variants fill
                // the columns from firstName and lastName.
                fstName.ChooseFromListAlias = "firstName";
                lstName.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                API.Documents.Team.ITeam team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptTeam) as API.Documents.Team.ITeam;
                (team as API.Core.UIUDOBean).LoadFromForm(form);
                // Clearing the chargehand name box sets the id to 0, so LoadToForm writes back a
                // team without a chargehand instead of keeping the old id.
                if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
                {
                    team.U_TeamChargehandId = 0;
                }
                (team as API.Core.UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the restore helper's flag is set, this resize event is skipped completely.
            if ((this.formRestoreAdjHelper.DisableEventAfterResize))
            {
                return;
            }

            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            this.formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);
            // Layout is applied only to visible forms.
            if (oForm.Visible)
            {
                this.formresizer.Resize(ref oForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            var selectedObjects = chooseFromListEvent.SelectedObjects;
            if (selectedObjects != null)
            {
                if (chooseFromListEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // Only the first selected row gives the chargehand, even when more rows are
                    // selected.
                    int teamChargehandId = System.Convert.ToInt32(selectedObjects.GetValue("empID", 0));
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    API.Documents.Team.ITeam team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptTeam)
                        as API.Documents.Team.ITeam;
                    (team as API.Core.UIUDOBean).LoadFromForm(form);
                    team.U_TeamChargehandId = teamChargehandId;
                    (team as API.Core.UIUDOBean).LoadToForm(form);
                    // The filter is removed after a pick; OnChooseFromListBefore builds it again
                    // each time the list opens.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                    // An existing team goes to update mode so the change can be saved; a form in
                    // add mode stays in add mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }

                if (chooseFromListEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || chooseFromListEvent.ChooseFromListUID == "CFL_MEM_LASTNAME"
                    || chooseFromListEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || chooseFromListEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    API.Documents.Team.ITeam team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptTeam)
                        as API.Documents.Team.ITeam;
                    (team as API.Core.UIUDOBean).LoadFromForm(form);

                    for (int i = 0; i < selectedObjects.Rows.Count; i++)
                    {
                        int empId = System.Convert.ToInt32(selectedObjects.GetValue("empID", i));

                        if (i == 0)
                            team.Members.SetCurrentLine(chooseFromListEvent.Row - 1 + i);
                        else
                            team.Members.Add();

                        // Each member line written gets the team's code as well as the employee
                        // id.
                        team.Members.U_TeamCode = team.U_TeamCode;
                        team.Members.U_EmpId = empId;
                    }
                    (team as API.Core.UIUDOBean).LoadToForm(form);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                // The three chargehand name data sources are emptied when the form status changes;
                // if any of them is missing, the exception is ignored.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (System.Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This check uses the same form type as the EnableEvent attribute, so other form types
            // are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_Team";
        }

        private SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            // The Conditions collection is created directly from its COM class id and not through
            // the form.
            SAPbouiCOM.Conditions conds = (SAPbouiCOM.Conditions)System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            // If the chargehand box has text and a last name is found for the current id, the list
            // shows only employees with that exact last name. Otherwise it shows employees whose
            // last name is not null. For example, id 0 with an empty box uses the not-null
            // condition.
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
            {
                // The lookup returns an empty string on failure, and that also leads to the
                // not-null condition.
                string lastName = this.GetEmployeeLastName(employeeId);

                if (!string.IsNullOrEmpty(lastName))
                {
                    SAPbouiCOM.Condition cond = conds.Add();
                    cond.BracketOpenNum = 1;
                    cond.Alias = "lastName";
                    cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    cond.CondVal = lastName;
                    cond.BracketCloseNum = 1;
                    return conds;
                }
            }
            SAPbouiCOM.Condition cond2 = conds.Add();
            cond2.BracketOpenNum = 1;
            cond2.Alias = "lastName";
            cond2.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
            cond2.BracketCloseNum = 1;
            return conds;
        }

        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                // Any exception, including a missing "firstName" key, gives an empty string.
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["firstName"];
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
                // Any exception, including a missing "lastName" key, gives an empty string, which
                // CreateConditionsForChargehandFullName treats as "no name found".
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            // The table code comes from SchedulingTools with an empty first argument.
            return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory at the time this
            // runs, so a different working directory points to a different file.
            this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
#pragma warning restore 1591
