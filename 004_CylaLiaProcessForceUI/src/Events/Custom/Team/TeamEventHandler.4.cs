/*
 * Handles SAP Business One UI events for the team form and keeps a team document bean in step with
 * it. Most handlers create an empty ITeam through UdoFactoryClass, fill it with LoadFromForm,
 * change it and write it back with LoadToForm. Chargehand picking uses a choose-from-list whose
 * conditions are set just before it opens and cleared after a pick. Member picking switches the
 * name columns between single and multi-select lists by clicked row, then writes the picked
 * employees into member lines. A "Load" user data source counts down to swallow matrix loads, and
 * resize events go through the restore helper and the resizer built in the constructor.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    using CylaLia.Core;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Team;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.Tools;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [EnableEvent("DORBEFEN_Team")]
    [Log]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers the items whose changes OnValidateAfter writes back through the bean, loads
        /// the resize layout and creates the restore helper that the resize handler checks first.
        /// </summary>
        public TeamEventHandler()
        {
            this.itemsToValidate = new List<string>();
            this.itemsToValidate.Add("teamCodBox");
            this.itemsToValidate.Add("chhFulBox");
            this.itemsToValidate.Add("teamMemMtx");
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A link press on either name column is passed on as a linked-button click on empIdCol
            // in the same row, so both name columns open the employee link.
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ((Cell)((Matrix)itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific).Columns.Item("empIdCol").Cells.Item(itemEvent.Row)).Click(BoCellClickType.ct_Linked, 0);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" value works as a countdown: while it is above zero, each matrix load
                // is cancelled and the value drops by one. A value of 2 cancels the next two loads
                // and then lets loads through. A missing source or a non-numeric value is
                // swallowed, and the load goes ahead.
                int current = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (current > 0)
                {
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (current - 1).ToString();
                }
            }
            catch (System.Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // The bean is loaded from the form only to read the current chargehand id, which
                // feeds the filter built before the list opens.
                ITeam currentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttuTeam) as ITeam;
                ((UIUDOBean)currentBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, currentBean.U_TeamChargehandId));
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ITeam currentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttuTeam) as ITeam;
                (currentBean as UIUDOBean).LoadFromForm(form);
                Matrix teamMembersMatrix = form.Items.Item("teamMemMtx").Specific as Matrix;
                Column fstNamColumn = teamMembersMatrix.Columns.Item("fstNamCol");
                Column lstNamColumn = teamMembersMatrix.Columns.Item("lstNamCol");
                // With 3 members, a click on row 3 selects the multi lists, while rows 1 and 2 get
                // the single lists.
                if (itemEvent.Row == currentBean.Members.Count)  // If clicked on empty row, use multiselect.
                {
                    fstNamColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    lstNamColumn.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    fstNamColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    lstNamColumn.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }

                // The aliases are set again on every click, so whichever list is attached fills
                // the column from the matching name field.
                fstNamColumn.ChooseFromListAlias = "firstName";
                lstNamColumn.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items in the registered list cause a full form-to-bean-to-form round
            // trip. When the chargehand box is emptied, the id is reset to 0 before writing back,
            // so a cleared name does not keep the old id.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                ITeam currentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttuTeam) as ITeam;
                (currentBean as UIUDOBean).LoadFromForm(form);
                if (itemEvent.ItemUID == "chhFulBox")
                    if (string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value)) currentBean.U_TeamChargehandId = 0;
                (currentBean as UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper's flag is set, resize events are ignored entirely. Otherwise the
            // helper runs first, and the layout is reapplied only for a visible form.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            Form formResized = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(formResized, ref itemEvent);

            if (formResized.Visible == true)
            {
                formresizer.Resize(ref formResized);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
            DataTable pickedValues = cflEvent.SelectedObjects;
            if (pickedValues != null)
            {
                if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // Only the first selected row is read, so a single chargehand is taken even if
                    // more rows were returned.
                    int resultEmployeeId = Convert.ToInt32(pickedValues.GetValue("empID", 0));
                    Form teamForm = itemEvent.CurrentForm;
                    ITeam currentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttuTeam) as ITeam;
                    (currentBean as UIUDOBean).LoadFromForm(teamForm);
                    currentBean.U_TeamChargehandId = resultEmployeeId;
                    (currentBean as UIUDOBean).LoadToForm(teamForm);
                    // The filter is cleared after the pick and is rebuilt by
                    // OnChooseFromListBefore on the next opening. A form in add mode stays in add
                    // mode; any other mode becomes update so the change can be saved.
                    teamForm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                    if (teamForm.Mode != BoFormMode.fm_ADD_MODE) teamForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    Form teamForm = itemEvent.CurrentForm;
                    ITeam currentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttuTeam) as ITeam;
                    (currentBean as UIUDOBean).LoadFromForm(teamForm);

                    for (int i = 0; i < pickedValues.Rows.Count; i++)
                    {
                        int empooyeeId = Convert.ToInt32(pickedValues.GetValue("empID", i));
                        if (i == 0)
                        {
                            currentBean.Members.SetCurrentLine(cflEvent.Row - 1 + i);
                        }
                        else
                        {
                            currentBean.Members.Add();
                        }
                        currentBean.Members.U_TeamCode = currentBean.U_TeamCode;
                        currentBean.Members.U_EmpId = empooyeeId;
                    }

                    (currentBean as UIUDOBean).LoadToForm(teamForm);
                    if (teamForm.Mode != BoFormMode.fm_ADD_MODE) teamForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        /// <summary>
        /// Clears the three chargehand name sources whenever the form status changes. Any error,
        /// such as a missing source, is ignored.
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
            // Restricts this handler to forms of this type.
            return itemEvent.FormTypeEx == "DORBEFEN_Team";
        }

        /// <summary>
        /// Builds one bracketed condition on lastName. If the chargehand box has text and the
        /// stored id resolves to a last name, the list is filtered to that exact last name.
        /// Otherwise it falls back to lastName not null, which shows every employee with a last
        /// name.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            Conditions cons = new Conditions();

            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastName = GetEmployeeLastName(employeeId);

                if (!string.IsNullOrEmpty(lastName))
                {
                    Condition con = cons.Add();
                    con.BracketOpenNum = 1;
                    con.Alias = "lastName";
                    con.Operation = BoConditionOperation.co_EQUAL;
                    con.CondVal = lastName;
                    con.BracketCloseNum = 1;
                    return cons;
                }
            }

            Condition con2 = cons.Add();
            con2.BracketOpenNum = 1;
            con2.Alias = "lastName";
            con2.Operation = BoConditionOperation.co_NOT_NULL;
            con2.BracketCloseNum = 1;
            return cons;
        }

        /// <summary>
        /// Any lookup failure, including a missing key, yields an empty string instead of an
        /// exception.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["firstName"];
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// An empty result here makes CreateConditionsForChargehandFullName use its not-null
        /// fallback filter.
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process working directory, so the layout is
            // only found when the add-on runs from its installation folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
