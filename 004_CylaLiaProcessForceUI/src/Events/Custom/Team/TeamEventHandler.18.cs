/*
 * Handles SAP Business One item and menu events for forms of type DORBEFEN_Team, keeping the
 * team's chargehand fields and member matrix consistent with choose-from-list picks and edits.
 * Most handlers follow one pattern: create an empty ITeam document through the factory, copy the
 * form's values into it with LoadFromForm, change fields, then write it back with LoadToForm, so
 * the form itself carries all state between events. Before a list opens, the handlers restrict the
 * chargehand list by last name and choose single- or multi-select lists for the member name
 * columns. After a pick, they store employee IDs and put an existing record into update mode.
 * Resizing uses formresizer, loaded from the form's XML layout, and formRestoreAdjHelper, both set
 * up in the constructor.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.CapacityGantt;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Documents.Teams;
using CylaLia.ProcessForce.API.ItemDialogs;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.DataProviders.Dialogs;
using CylaLia.ProcessForce.UI.Events;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.UI.Attributes;

using CylaLia.Core.DataBinding;
using System.Data;
using CylaLia.ProcessForce.UI.ManagedForms.Scheduling;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// HandleEvent returns true only for this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        //Used for ItemChange
        private readonly List<string> itemsToValidate;

        public TeamEventHandler()
        {
            this.itemsToValidate = new List<string>();
            this.itemsToValidate.Add("teamCodBox");
            this.itemsToValidate.Add("chhFulBox");
            this.itemsToValidate.Add("teamMemMtx");

            // Both resize helpers are built here so OnFormResizeAfter can use them from the very
            // first resize event.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        
        /// <summary>
        /// A link press on a name column is turned into a linked click on the same row's employee
        /// ID cell.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            /// Refrain of firstname / lastname pressing (which has ChildNumber="0")
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked);
                // Cancelling the original event leaves only the employee ID link open.
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm;
            int intRetryNoQuestion;

            oForm = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source acts as a countdown: while it is above zero, each
                // matrix load is cancelled and the value drops by one, so a value of 2 suppresses
                // the next two loads. A missing or non-numeric source throws, the catch swallows
                // it, and the load proceeds.
                intRetryNoQuestion = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (intRetryNoQuestion > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (intRetryNoQuestion - 1).ToString();
                }
            }
            catch
            {
            }
        }


        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ITeam team;

            form = itemEvent.CurrentForm;
            // Team Chargehand
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // The team is rebuilt from the form only to read the chargehand ID currently
                // shown.
                team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (team as UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(this.CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
                return;
            }
        }
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ITeam team;
            Column firstNameColumn, lastNameColumn;

            form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                //Request CFL_MEM_FIRSTNAME_MULTI / CFL_MEM_LASTNAME_MULTI if employee is in a new line
                team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (team as UIUDOBean).LoadFromForm(form);

                Matrix mtx = form.Items.Item("teamMemMtx").Specific as Matrix;
                firstNameColumn = mtx.Columns.Item("fstNamCol");
                lastNameColumn = mtx.Columns.Item("lstNamCol");

                // When the picker row equals Members.Count, that is, the last member line as
                // loaded from the form, the multi-select lists are used. For example, with 3
                // members a pick on row 3 goes through CFL_MEM_FIRSTNAME_MULTI; a pick on row 2
                // goes through CFL_MEM_FIRSTNAME.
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

                // The alias is the list field that text typed in the cell is matched against.
                firstNameColumn.ChooseFromListAlias = "firstName";
                lastNameColumn.ChooseFromListAlias = "lastName";
            }
        }
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            ITeam team;

            // The ItemChanged check avoids a full form round trip when the user leaves a field
            // without editing it.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                form = itemEvent.CurrentForm;
                team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                (team as UIUDOBean).LoadFromForm(form);

                if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                {
                    // Clearing the chargehand name also resets the ID to 0, so the previous
                    // chargehand ID is not written back to the form.
                    team.U_TeamChargehandId = 0;
                }

                (team as UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm;

            // While the restore helper reports this flag, the whole resize handling is skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            oForm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);
            // Layout is recalculated only for visible forms.
            if (oForm.Visible)
            {
                formresizer.Resize(ref oForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent;
            SAPbouiCOM.DataTable dataTable;
            SAPbouiCOM.Form form;
            ITeam team;
            Int32 employeeId;
            Int32 chargehandId;

            cflEvent = itemEvent.CFL_Event;
            dataTable = cflEvent.SelectedObjects;

            // SelectedObjects is null when the list closes without a selection, and then nothing
            // changes.
            if (dataTable != null)
            {
                if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // Only the first selected row is used; the chargehand is a single employee.
                    chargehandId = Convert.ToInt32(dataTable.GetValue("empID", 0));

                    form = itemEvent.CurrentForm;
                    team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    team.U_TeamChargehandId = chargehandId;
                    (team as UIUDOBean).LoadToForm(form);

                    // Remove conditions
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                    // Set form on update mode
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;

                    // Returning here keeps the chargehand pick out of the member branch below.
                    return;
                }

                if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    
                    form = itemEvent.CurrentForm;
                    team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // The first selected employee overwrites the line the picker was opened on,
                    // and each further employee is appended as a new line. Example: picking three
                    // employees from row 4 overwrites line index 3 and adds two lines.
                    for (Int64 i = 0; i < dataTable.Rows.Count; i++)
                    {
                        employeeId = Convert.ToInt32(dataTable.GetValue("empID", (Int32)i));

                        if (i == 0)
                        {
                            team.Members.SetCurrentLine(cflEvent.Row - 1 + (Int32)i);
                        }
                        else
                        {
                            team.Members.Add();
                        }

                        // Each member line gets the header's team code, including newly added
                        // lines.
                        team.Members.U_TeamCode = team.U_TeamCode;
                        team.Members.U_EmpId = employeeId;
                    }

                    (team as UIUDOBean).LoadToForm(form);

                    // Add mode is kept so a new record is still inserted; otherwise update mode
                    // marks the changes for saving.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
        /// <summary>
        /// Clears the three chargehand name user data sources whenever the form status changes. If
        /// any of them is missing, the exception is swallowed and the remaining ones are left as
        /// they are.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form oForm;

            oForm = menuEvent.CurrentForm;

            try
            {
                oForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                oForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                oForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch
            {
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = itemEvent.FormTypeEx == "DORBEFEN_Team";
            return result;
        }

        /// <summary>
        /// If the chargehand box has text and the employee's last name can be looked up, the list
        /// is limited to employees with that same last name. Otherwise the only condition is that
        /// lastName is not null; for example, an empty box lets the list show every employee that
        /// has a last name.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            Conditions conditions = new Conditions();

            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string employeeLastName = GetEmployeeLastName(employeeId);
                if (!string.IsNullOrEmpty(employeeLastName))
                {
                    Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = employeeLastName;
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

        /// <summary>
        /// Any exception from the lookup, such as a missing key, yields an empty string instead.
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
        /// An empty result makes CreateConditionsForChargehandFullName fall back to the not-null
        /// condition.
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
        /// Passes an empty first argument to SchedulingTools.GetShiftTableCode, as the employee
        /// lookups do.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }


      

        #region formResize
        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current working directory, so it
            // resolves against wherever the application was started.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }


        #endregion
    }
}
