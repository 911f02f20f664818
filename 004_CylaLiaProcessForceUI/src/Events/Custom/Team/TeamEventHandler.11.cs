/*
 * Handles user-interface events for the team form, where a chargehand and a matrix of team members
 * are picked from employee lists. Most handlers follow one path: they create a Team document
 * through the factory, fill it from the form with LoadFromForm, change it, and write it back with
 * LoadToForm. The chargehand choose-from-list is narrowed by conditions just before it opens, and
 * those conditions are cleared after a pick. Values that outlive a single event are kept on the
 * form itself, in user data sources such as "Load" and the chargehand name sources.
 */
using System;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // Only changes to these items trigger the reload in OnValidateAfter; changes to any
            // other item are ignored there.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // If the layout file cannot be read, the exception is rethrown, so the handler cannot
            // be constructed.
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A link press on a name column is forwarded as a linked click on the employee ID
                // cell of the same row, so the names open the same target as the ID.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);

                }
            }
            catch(Exception e)
            {
                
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
                    // "Load" works as a countdown of matrix loads to cancel: a value of "2"
                    // cancels the next two loads, passing through "1" and then "0", and later
                    // loads go ahead.
                    int formNum = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (formNum > 0)
                    {
                        // Turning off bubbling cancels this matrix load.
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (formNum - 1).ToString();
                    }
                }
                catch(Exception e)
                {
                    
                }
                
            }
            catch (Exception e)
            {
                
                throw;
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The document is read from the form rather than from the database, so the
                    // chargehand ID is the one currently shown, even if it has not been saved.
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    // Conditions must be set before the list opens; OnChooseFromListAfter resets
                    // them to null once a choice is made.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME")
                        .SetConditions(this.CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
                }
            }
            catch(Exception e)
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
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    Matrix matrix = (Matrix)form.Items.Item("teamMemMtx").Specific;
                    Column firstname = matrix.Columns.Item("fstNamCol");
                    Column lastname = matrix.Columns.Item("lstNamCol");
                    // Only the row whose number equals the member count gets the multi-select
                    // lists; for example, with 3 members, row 3 can take several employees and the
                    // rest take one.
                    if (itemEvent.Row == team.Members.Count)
                    {
                        firstname.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        lastname.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        firstname.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        lastname.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }
                    // The alias names the field whose value is copied into the clicked cell after
                    // a pick.
                    firstname.ChooseFromListAlias = "firstName";
                    lastname.ChooseFromListAlias = "lastName";



                }
                
            }
            catch(Exception e)
            {
                
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch(Exception e)
            {
                
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged skips validations where the value did not change, which avoids a
                // needless reload of the form.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    // Once the chargehand box is cleared, the ID is reset to 0; otherwise the ID
                    // read from the form would be written back unchanged.
                    if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }
                    (team as UIUDOBean).LoadToForm(form);
                }
            }
            catch(Exception e)
            {
                
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch(Exception e)
            {
                
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper sets this flag, resize events are ignored entirely.
                if (this.formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                Form form = itemEvent.CurrentForm;
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The layout is only recalculated for a visible form.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch(Exception e)
            {
                
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent choose = itemEvent.CFL_Event;
                DataTable dataTable = choose.SelectedObjects;

                    // SelectedObjects is null when the list is closed without a selection, and
                    // then nothing changes.
                    if (dataTable != null)
                    {
                        if (choose.ChooseFromListUID == "CFL_CHH_FULLNAME")
                        {
                            // Only the first selected row is used for the chargehand, even if the
                            // list returned more.
                            int empID = Convert.ToInt32(dataTable.GetValue("empID", 0));

                            Form form = itemEvent.CurrentForm;
                            ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                            (team as UIUDOBean).LoadFromForm(form);
                            team.U_TeamChargehandId = empID;
                            (team as UIUDOBean).LoadToForm(form);
                            // Clearing the conditions means the list opens unfiltered unless
                            // OnChooseFromListBefore sets new ones.
                            form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                            // A form in add mode stays there; otherwise it switches to update mode
                            // so that the change can be saved.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (choose.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || choose.ChooseFromListUID == "CFL_MEM_LASTNAME" || choose.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || choose.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                        {
                            Form form = itemEvent.CurrentForm;
                            ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                            (team as UIUDOBean).LoadFromForm(form);
                            // Example: picking two employees from row 3 overwrites line index 2
                            // with the first employee and appends a new line for the second.
                            for (var i = 0; i < dataTable.Rows.Count; ++i)
                            {
                                var empId = Convert.ToInt32(dataTable.GetValue("empID", i));
                                if (i == 0)
                                {
                                    // choose.Row is 1-based, while SetCurrentLine takes a 0-based
                                    // index, hence the minus one.
                                    team.Members.SetCurrentLine(choose.Row - 1 + i);
                                }
                                else
                                {
                                    team.Members.Add();
                                }
                                // Each member line written here gets the header's team code,
                                // including lines that were just added.
                                team.Members.U_TeamCode = team.U_TeamCode;
                                team.Members.U_EmpId = empId;
                            }

                            (team as UIUDOBean).LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
            }
            catch(Exception e)
            {
                
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form =  menuEvent.CurrentForm;
                try
                {
                    // When the form status changes, the three chargehand name sources are emptied;
                    // the inner catch lets the event continue if any of them is missing.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch(Exception e)
                {
                    
                }
            }
            catch(Exception e)
            {
                
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_Team are handled by this class.
                return itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            catch(Exception e)
            {
                
                throw;
            }
        }
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            // The Conditions collection is created as a COM object from its class ID.
            Conditions conditions = (Conditions) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            // The name filter applies only while the chargehand box holds text; an empty box, or
            // an ID with no last name, falls through to the not-null condition.
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastname = this.GetEmployeeLastName(employeeId);
                
                if (!string.IsNullOrEmpty(lastname))
                {
                    // Example: if the current chargehand's last name is found, the list only shows
                    // employees with that exact last name.
                    Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = lastname;
                    condition.BracketCloseNum = 1;
                    
                    return conditions;
                }
                
                
            }
            // Fallback filter: it lists every employee whose last name is not null.
            Condition condition1 = conditions.Add();
            condition1.BracketOpenNum = 1;
            condition1.Alias = "lastName";
            condition1.Operation = BoConditionOperation.co_NOT_NULL;
            condition1.BracketCloseNum = 1;
            
            return conditions;
        }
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
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                // Any failure, including a missing "lastName" key, returns an empty string, which
                // CreateConditionsForChargehandFullName treats as no name.
                return EmployeeTools.GetEmployeeData("", employeeId)["lastName"];

            }
            catch
            {
                return "";
            }
        }
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }


        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the current working directory, so a different
                // start directory changes which file is read.
                this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
