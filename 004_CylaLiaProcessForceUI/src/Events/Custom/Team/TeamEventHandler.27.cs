/*
 * Handles SAP Business One item and menu events for the team form: chargehand and member selection
 * through choose-from-lists, field validation, suppression of matrix loads, and resizing. Most
 * handlers follow one pattern: create an empty team document through the UDO factory, fill it from
 * the form, change fields, write it back to the form, and switch to update mode unless the form is
 * adding. The picker handler sets which choose-from-list a name column uses before the list opens.
 * The after-selection handler then writes the chosen employee ids into member lines, starting at
 * the clicked row.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.Controls;
using CylaLia.Core.UI.Mapping;
using CylaLia.ProcessForce.UI.FormAccess.Custom.Team;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // Only changes to these three items make OnValidateAfter copy the team from the form
            // and back again.
            itemsToValidate = new List<string>();                
            this.itemsToValidate.Add("teamCodBox");            
            this.itemsToValidate.Add("chhFulBox");            
            this.itemsToValidate.Add("teamMemMtx");            
            // OnFormResizeAfter depends on both formresizer and formRestoreAdjHelper, so the
            // constructor must set both.
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A click on a first or last name link is passed on as a linked click on the same
            // row's empIdCol cell.
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("empIdCol")
                    .Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked, 0);
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source counts matrix loads still to be cancelled. A value
                // of 2 cancels the next two loads, and later loads run. A missing source or a
                // non-numeric value ends in the empty catch, and the load then goes ahead.
                var loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCount > 0)
                {
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // The team is read from the form so that its current chargehand id can drive the
                // list filter.
                ITeam team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otTeam) as ITeam;
                (team as UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form _form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ITeam _Team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otTeam) as ITeam;
                (_Team as UIUDOBean).LoadFromForm(_form);
                SAPbouiCOM.Matrix membersGrid = _form.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column firstNameColumn = membersGrid.Columns.Item("fstNamCol");
                SAPbouiCOM.Column lastNameColumn = membersGrid.Columns.Item("lstNamCol");
                // Matrix rows start at 1, so Row equal to the member count is the last row. That
                // row gets the _MULTI lists and other rows get the single lists.
                // OnChooseFromListAfter adds a new member line for each selection after the first.
                if (itemEvent.Row == _Team.Members.Count)
                {
                    firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }
                // The aliases are set again on every click, because the column's list may have
                // just been swapped.
                firstNameColumn.ChooseFromListAlias = "firstName";
                lastNameColumn.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged stops the copy to the form and back when the value did not change.
            if (itemEvent.ItemChanged && this.itemsToValidate.Contains(itemEvent.ItemUID))
            {
                var _form = itemEvent.CurrentForm;
                var _nudo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otTeam) as ITeam;
                (_nudo as UIUDOBean).LoadFromForm(_form);
                if (itemEvent.ItemUID == "chhFulBox")
                {
                    // Clearing the chargehand name box resets the id to 0, so LoadToForm does not
                    // write back the previous chargehand.
                    if (string.IsNullOrEmpty((_form.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        _nudo.U_TeamChargehandId = 0;
                    }
                }
                (_nudo as UIUDOBean).LoadToForm(_form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper reports DisableEventAfterResize, neither the restore adjustment nor
            // the resizer runs.
            if (this.formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var _form = itemEvent.CurrentForm;
            this.formRestoreAdjHelper.OnFormResize(_form, ref itemEvent);
            // Only a visible form is resized.
            if (_form.Visible)
                formresizer.Resize(ref _form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            DataTable dataTable;
            // When no rows were selected, SelectedObjects is null and the form is left unchanged.
            if (cflEvent.SelectedObjects != null)
            {
                dataTable = cflEvent.SelectedObjects;

                if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // For the chargehand, only the first selected row's empID is used.
                    int employeeId = Convert.ToInt32(dataTable.GetValue("empID", 0));
                    Form _form = itemEvent.CurrentForm;
                    ITeam _Team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otTeam) as ITeam;
                    (_Team as UIUDOBean).LoadFromForm(_form);
                    _Team.U_TeamChargehandId = employeeId;
                    (_Team as UIUDOBean).LoadToForm(_form);
                    // This removes the filter set in OnChooseFromListBefore, so the next opening
                    // of the list starts unfiltered.
                    _form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                    // Editing an existing team switches it to update mode so the change can be
                    // saved. A team being added stays in add mode.
                    if (_form.Mode != BoFormMode.fm_ADD_MODE)
                        _form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if ( cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" 
                    || cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI" )
                {
                    Form _form = itemEvent.CurrentForm;
                    ITeam _Team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otTeam) as ITeam;
                    (_Team as UIUDOBean).LoadFromForm(_form);
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        int employeeId = Convert.ToInt32(dataTable.GetValue("empID", i));
                        if(i == 0)
                        {
                            // The first selection overwrites the clicked row; SetCurrentLine takes
                            // that row minus one. For example, picking three employees from row 4
                            // overwrites line index 3 and appends two lines for the other two.
                            _Team.Members.SetCurrentLine(cflEvent.Row -1 + i);
                        }
                        else
                        {
                            _Team.Members.Add();
                        }
                        // Each changed or new member line is stamped with the team's code.
                        _Team.Members.U_TeamCode = _Team.U_TeamCode;
                        _Team.Members.U_EmpId = employeeId;
                    }
                    (_Team as UIUDOBean).LoadToForm(_form);
                    if(_form.Mode != BoFormMode.fm_ADD_MODE)
                        _form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // These data sources are cleared on every status change; any error, such as a
                // missing data source, is ignored.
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
            // Only events from the DORBEFEN_Team form type are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_Team";
        }

        /// <summary>
        /// When the chargehand box has text and the employee's last name resolves, the list is
        /// filtered to lastName equal to that name. For example, an id whose last name is "Smith"
        /// shows only "Smith" rows. Otherwise the filter is lastName not null, which shows every
        /// employee with a last name.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            Conditions conds = new Conditions();
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string employeeLastName = this.GetEmployeeLastName(employeeId);
                if (!string.IsNullOrEmpty(employeeLastName))
                {
                    Condition lastNameCondition = conds.Add();
                    lastNameCondition.BracketOpenNum = 1;
                    lastNameCondition.Alias = "lastName";
                    lastNameCondition.Operation = BoConditionOperation.co_EQUAL;
                    lastNameCondition.CondVal = employeeLastName;
                    lastNameCondition.BracketCloseNum = 1;
                    return conds;
                }
            }
            Condition condition = conds.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "lastName";
            condition.Operation = BoConditionOperation.co_NOT_NULL;
            condition.BracketCloseNum = 1;
            return conds;
        }

        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                // Any failure in the lookup returns an empty string rather than throwing.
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
                // An empty result makes CreateConditionsForChargehandFullName use the not-null
                // filter instead.
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            // This passes the code straight through to SchedulingTools with an empty first
            // argument.
            return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }
        public void InitializeFormResizeInfo()
        {
            // The form definition path is built from the process's current directory, so it
            // depends on where the add-on was started.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
