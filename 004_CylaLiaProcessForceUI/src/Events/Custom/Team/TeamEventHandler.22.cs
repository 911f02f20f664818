/*
 * Handles UI events for the "DORBEFEN_Team" form, which edits a team with a chargehand and a
 * matrix of member employees. Most handlers create an empty team document, fill it from the form
 * with LoadFromForm, change it, and write it back with LoadToForm, so the form itself is the only
 * state the events share. Choose-from-list work is split in two. The Before handlers set filter
 * conditions or choose between single-select and multi-select lists, and OnChooseFromListAfter
 * writes the chosen employee ids into the document. Resize events go through a restore-adjust
 * helper first, then a resizer built from the form's XML layout.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Team;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.Attendance;
using System.Linq;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // When one of these items changes, OnValidateAfter reloads the document from the form
            // and writes it back.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");

            // The resizer must exist before any resize event arrives, because OnFormResizeAfter
            // uses it without a null check.
            InitializeFormResizeInfo();

            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A link click on a name column is redirected to the employee id cell in the same row,
            // so linked navigation always goes through the id column.
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ((Cell)(itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row)).Click(BoCellClickType.ct_Linked, 0);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix-load events that should be cancelled, and each cancelled
                // event decrements it by one. For example, a value of 2 cancels the next two loads
                // and lets the third through. If the value does not parse, the exception is
                // swallowed and the event proceeds normally.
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
            Form form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // The document is read from the form rather than from the database, so the
                // chargehand id as currently displayed, even if unsaved, drives the filter.
                ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttt_TEAM) as ITeam;

                (team as UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttt_TEAM) as ITeam;

                (team as UIUDOBean).LoadFromForm(form);
                Matrix matrix = form.Items.Item("teamMemMtx").Specific as Matrix;
                Column fstNamCol = matrix.Columns.Item("fstNamCol");
                Column lstNamCol = matrix.Columns.Item("lstNamCol");

                // The row whose number equals Members.Count gets the multi-select lists so several
                // employees can be added at once, while other rows get single-select lists. For
                // example, with 3 members, picking on row 3 uses the multi lists and picking on
                // row 2 uses the single ones.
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
                // The aliases are set on every pick, whichever list was chosen above.
                fstNamCol.ChooseFromListAlias = "firstName";
                lstNamCol.ChooseFromListAlias = "lastName";
            }
        }

        /// <summary>
        /// Builds the chargehand list filter. If the full-name box has text and the employee's last
        /// name resolves, the list is limited to that last name. Otherwise, including when the
        /// lookup throws and yields an empty string, the filter only requires a non-null last name.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {  
            Conditions conditions = new Conditions();
            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string chargehandSurname = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(chargehandSurname))
                {
                    Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = chargehandSurname;
                    condition.BracketCloseNum = 1;
                    return conditions;
                }
            }
            Condition cond = conditions.Add();
            cond.BracketOpenNum = 1;
            cond.Alias = "lastName";
            cond.Operation = BoConditionOperation.co_NOT_NULL;
            cond.BracketCloseNum = 1;
            return conditions;
        }

        /// <summary>
        /// Any exception from the lookup becomes an empty string, so a caller cannot tell a missing
        /// employee from a failed query.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                return EmployeeTools.GetEmployeeData("", employeeId)["firstName"];
            }
            catch { return ""; }
        }

        /// <summary>
        /// Same contract as GetEmployeeFirstName; CreateConditionsForChargehandFullName relies on
        /// the empty result to fall back to the non-null filter.
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                return EmployeeTools.GetEmployeeData("", employeeId)["lastName"];
            }
            catch { return ""; }
        }

        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only user changes to the listed items trigger the form round-trip.
            if (itemEvent.ItemChanged)
            {
                if (itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttt_TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // Clearing the chargehand name also resets the stored id to 0, so an old id is
                    // not kept once the name is removed.
                    if (itemEvent.ItemUID == "chhFulBox" && String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }

                    (team as UIUDOBean).LoadToForm(form);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper sets this flag, the whole resize handling is skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The layout is only recalculated for a visible form.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl_event = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable table = cfl_event.SelectedObjects;

            if (table != null)
            {
                if (cfl_event.ChooseFromListUID == "CFL_CHH_FULLNAME") // chargehand id
                {
                    // Only the first selected row is used, because a team has a single chargehand.
                    int employeeId = Convert.ToInt32(table.GetValue("empID", 0));

                    Form form = itemEvent.CurrentForm;
                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttt_TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    team.U_TeamChargehandId = employeeId;

                    (team as UIUDOBean).LoadToForm(form);
                    // Removes the last-name filter set in OnChooseFromListBefore, so it does not
                    // linger on the list; it is rebuilt on the next opening.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                    // Marks the form as changed unless a new record is being added, where the mode
                    // must stay as it is.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                else if (cfl_event.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                         cfl_event.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                         cfl_event.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                         cfl_event.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttt_TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // The first selected employee overwrites the line of the clicked row, and each
                    // further one appends a line. For example, two selections on matrix row 3
                    // overwrite line index 2 and then add one new line.
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        int employeeId = Convert.ToInt32(table.GetValue("empID", i));

                        if (i == 0)
                            team.Members.SetCurrentLine(cfl_event.Row - 1 + i);
                        else
                            team.Members.Add();

                        // Each member line carries the team's code as well as the employee id.
                        team.Members.U_TeamCode = team.U_TeamCode;
                        team.Members.U_EmpId = employeeId;
                    }
                    (team as UIUDOBean).LoadToForm(form);

                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                // Clears the chargehand name sources whenever the form status changes. If a source
                // is missing, the exception is swallowed.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;
            }
            catch (Exception) { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are ignored by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_Team";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the current working directory.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
