/*
 * Handles SAP Business One item and menu events for forms of type "DORBEFEN_Team", which
 * HandleEvent selects by FormTypeEx. Most handlers follow one round-trip: create an empty team
 * document through the UDO factory, fill it with LoadFromForm, change fields, then write it back
 * with LoadToForm. The chargehand choose-from-list is filtered before it opens, using the last
 * name of the chargehand currently on the form, and its filter is removed after a pick. Picker
 * clicks in the member matrix choose between single and multi-select lists, and the multi lists
 * let one pick fill several member lines. Resizing goes through formRestoreAdjHelper and
 * formresizer, both created in the constructor.
 */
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

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    [LogExtreeme]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // Item UIDs whose changed values make OnValidateAfter rebuild the form from the team
            // document; changes to any other item are ignored there.
            this.itemsToValidate = new List<string>();
            this.itemsToValidate.Add("teamCodBox");
            this.itemsToValidate.Add("chhFulBox");
            this.itemsToValidate.Add("teamMemMtx");
            // Must run before any resize event, because OnFormResizeAfter uses formresizer without
            // a null check.
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A link press on either name column is passed on as a linked click on the
                // empIdCol cell of the same row, so that column's linked-object behaviour runs for
                // the name.
                if(itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    ((itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row) as Cell).Click(BoCellClickType.ct_Linked);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                var form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source acts as a countdown: while it is above zero,
                    // each matrix load is cancelled and the count drops by one. For example, 2
                    // suppresses the next two loads. A missing source or non-numeric value is
                    // swallowed, and the load proceeds.
                    var loadCounter = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCounter > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The team is loaded from the form so the chargehand ID currently shown
                    // decides how the list is filtered.
                    var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfTeam_Object) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfTeam_Object) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    var mtx = form.Items.Item("teamMemMtx").Specific as Matrix;
                    var fstColumn = mtx.Columns.Item("fstNamCol");
                    var lstColumn = mtx.Columns.Item("lstNamCol");

                    // Matrix rows count from 1, so with 3 members row 3 matches and gets the
                    // multi-select lists, letting several employees be picked at once. Any other
                    // row gets the single lists and replaces one member.
                    if (itemEvent.Row == team.Members.Count)
                    {
                        fstColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        lstColumn.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        fstColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        lstColumn.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }

                    // Both columns take their value from the name field of the chosen employee
                    // record.
                    fstColumn.ChooseFromListAlias = "firstName";
                    lstColumn.ChooseFromListAlias = "lastName";
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // Only a changed value in one of the listed items triggers the load and
                // write-back.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfTeam_Object) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // Emptying the chargehand name box resets the chargehand ID to 0, so an ID for
                    // a removed name is not written back to the form.
                    if(itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value)) {
                        team.U_TeamChargehandId = 0;
                    }
                    (team as UIUDOBean).LoadToForm(form);
                }
            }
            catch
            {
                throw;
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // While the helper reports that post-resize events are disabled, neither the
                // helper nor the resizer runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // Layout is recalculated only for visible forms.
                if (form.Visible)formresizer.Resize(ref form);
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                var cfl = itemEvent.CFL_Event;
                var table = cfl.SelectedObjects;
                if (table != null)
                {
                    if (cfl.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is read; the chargehand is a single
                        // employee.
                        int empId = Convert.ToInt32(table.GetValue("empID", 0));
                        var form = itemEvent.CurrentForm;
                        var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfTeam_Object) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);
                        team.U_TeamChargehandId = empId;
                        (team as UIUDOBean).LoadToForm(form);
                        // Removes the filter after the pick; OnChooseFromListBefore builds new
                        // conditions each time the list opens.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        
                        // Outside add mode the form is moved to update mode to mark the change.
                        // Add mode is kept so a new team is still added rather than updated.
                        if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                    else if (cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME" || cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        var form = itemEvent.CurrentForm;
                        var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfTeam_Object) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            int employeeId = Convert.ToInt32(table.GetValue("empID", i));
                            if (i == 0)
                            {
                                team.Members.SetCurrentLine(cfl.Row - 1 + i);
                            }
                            else
                            {
                                team.Members.Add();
                            }
                            // Every member line written here takes the header's team code.
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = employeeId;
                        }
                        (team as UIUDOBean).LoadToForm(form);
                        if(form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch
            {
                throw;
            }

        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                
                var form = menuEvent.CurrentForm;
                try
                {
                    // A status change blanks the three chargehand name sources; if any source is
                    // missing, the exception is swallowed and the blanking stops at that source.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception)
                {
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Determines whether this handler should process the received event.
        /// </summary>
        /// <param name="itemEvent">Item event.</param>
        /// <returns>True if this instance can handle the event; otherwise, false.</returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                
                // Only the team form type is handled; events from every other form are refused.
                return itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// With text in the chargehand box and a last name found for employeeId, the list is
        /// limited to employees with that exact last name. Otherwise it falls back to lastName not
        /// null. Because GetEmployeeLastName returns an empty string on any failure, a failed
        /// lookup gives the broad filter. Each branch wraps its one condition in one pair of
        /// brackets.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            Conditions conditions = new Conditions();
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                var lastName = GetEmployeeLastName(employeeId);

                if (!string.IsNullOrEmpty(lastName))
                {
                    Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = lastName;
                    condition.BracketCloseNum = 1;
                    return conditions;
                }
            }
            Condition allCondition = conditions.Add();
            allCondition.BracketOpenNum = 1;
            allCondition.Alias = "lastName";
            allCondition.Operation = BoConditionOperation.co_NOT_NULL;
            allCondition.BracketCloseNum = 1;
            return conditions;
        }

        /// <summary>
        /// Reads "firstName" from the employee data lookup; any exception, including a missing key,
        /// yields an empty string.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["firstName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same pattern for "lastName"; callers treat the empty result as "no name known".
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {  
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
                
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Passes the code straight to SchedulingTools with an empty first argument.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }
        /// <summary>
        /// Creates the resize information from the form's XML definition.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                
                // The form's layout XML is found relative to the process's current directory at
                // construction time, so a changed working directory points it elsewhere.
                this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch
            {
                throw;
            }
        }
    }
}
