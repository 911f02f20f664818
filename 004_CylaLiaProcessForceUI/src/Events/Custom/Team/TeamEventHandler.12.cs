/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_Team", where a team has a
 * chargehand and a matrix of member employees. Most handlers build a fresh ITeam from the form
 * with LoadFromForm, change it, and write it back with LoadToForm, so no team object is kept
 * between events. Choose-from-list handling runs in two stages: before a list opens, the
 * chargehand list gets conditions and the member columns get a single- or multi-select list. After
 * a selection, the chosen employee ids are written into the team. A user data source named "Load"
 * counts matrix loads to cancel, and resize events pass through a restore helper and a resizer
 * read from the form's XML definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.API.Documents.Employee;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.DefaultMachine;
using CylaLia.ProcessForce.API.Documents.StandardOperationRoutes;
using CylaLia.ProcessForce.API.Documents.RoutingTemplates;
using CylaLia.ProcessForce.API.Master;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Documents.Team;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // OnValidateAfter reloads the team only for these item ids, so any other changed item
            // never triggers the form round trip.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // formresizer must exist before OnFormResizeAfter calls Resize on it.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // A link press on either name column is turned into a linked click on the empIdCol
                // cell of the same row, so the object that opens is chosen by the employee id
                // rather than the name text.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked, 0);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // "Load" holds how many matrix loads are still to be cancelled: each cancelled
                    // load stops bubbling and lowers the count, so "2" cancels this load and the
                    // next, leaving "0". A missing data source or non-numeric value is caught by
                    // the inner catch and the load goes ahead.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if(load > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load-1).ToString();
                    }
                }
                catch (Exception)
                {

                }

            }
            catch (Exception) { throw; }
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The team is read from the form only to get the current chargehand id, which
                    // narrows the list before it opens.
                    var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    ((object)team as UIUDOBean).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));

                }
            }
            catch (Exception) { throw; }

        }

        public override void OnPickerClickedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    ((object)team as UIUDOBean).LoadFromForm(form);

                    Matrix matrix = form.Items.Item("teamMemMtx").Specific as Matrix;
                    Column firstName = matrix.Columns.Item("fstNamCol");
                    Column lastName = matrix.Columns.Item("lstNamCol");

                    // For example, with 3 members a picker on row 3 gets the lists ending in
                    // _MULTI, and rows 1 and 2 get the single-select lists; OnChooseFromListAfter
                    // handles all four list ids the same way.
                    if (itemEvent.Row == team.Members.Count)//Newline
                    {
                        firstName.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        lastName.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        firstName.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        lastName.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }

                    // Both columns take their cell value from the selected record's field named by
                    // the alias, whichever list was assigned above.
                    firstName.ChooseFromListAlias = "firstName";
                    lastName.ChooseFromListAlias = "lastName";

                }
            }
            catch (Exception) { throw; }
        }

        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    ((object)team as UIUDOBean).LoadFromForm(form);

                    // Clearing the chargehand name box resets the id to 0. For every other listed
                    // item, the team is still written back unchanged, so the form is refreshed
                    // from the loaded document.
                    if (itemEvent.ItemUID == "chhFulBox")
                    {
                        if (string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                        {
                            team.U_TeamChargehandId = 0;
                        }
                    }
                    ((object)team as UIUDOBean).LoadToForm(form);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // While the helper's DisableEventAfterResize flag is set, the whole event is
                // ignored and neither the helper nor the resizer runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The resizer runs only on a visible form; the restore helper above runs either
                // way.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cEvent = itemEvent.CFL_Event;
                DataTable table = cEvent.SelectedObjects;

                // A null SelectedObjects table means no selection is processed, so no field or
                // mode changes.
                if (table != null)
                {
                    if(cEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used for the chargehand, even if the
                        // table holds more.
                        int chargehandId = Convert.ToInt32(table.GetValue("empID", 0));
                        Form form = itemEvent.CurrentForm;

                        var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        ((object)team as UIUDOBean).LoadFromForm(form);
                        team.U_TeamChargehandId = chargehandId;
                        ((object)team as UIUDOBean).LoadToForm(form);

                        // The conditions are cleared after a pick; OnChooseFromListBefore sets
                        // them again each time the list opens.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                        // A form in add mode stays in add mode; any other mode is switched to
                        // update so the change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }else
                    if (cEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" || cEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form form = itemEvent.CurrentForm;
                        var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        ((object)team as UIUDOBean).LoadFromForm(form);
                        // The first employee overwrites the line at cEvent.Row - 1, a zero-based
                        // index. Each further employee is appended as a new line. For example,
                        // picking three employees on row 3 sets index 2 and adds two lines.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            int empId = Convert.ToInt32(table.GetValue("empID", i));
                            if(i == 0)
                            {
                                team.Members.SetCurrentLine(cEvent.Row - 1 + i);
                            }else
                            {
                                team.Members.Add();
                            }

                            // Every touched line gets the team's own code along with its employee
                            // id.
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = empId;
                        }

                        ((object)team as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }



        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;
                try
                {
                    // The three chargehand name data sources are emptied on each form status
                    // change. Any missing data source is swallowed by the inner catch, and the
                    // remaining ones after it are then skipped.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception)
                {

                }

            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Item events of any other form type are refused.
                return itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception) { throw; }

        }

        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            // The Conditions collection is created through COM from the class id passed to
            // Type.GetTypeFromCLSID.
            Conditions cons = (Conditions)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

            // When the name box has text and the current chargehand's last name is found, the list
            // shows only employees with that exact last name. Otherwise, including for an empty
            // box, id 0 or a failed lookup, it shows every employee whose lastName is not null.
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastName = GetEmployeeLastName(employeeId);
                if (!string.IsNullOrEmpty(lastName))
                {
                    Condition cond2;
                    cond2 = cons.Add();
                    cond2.BracketOpenNum = 1;
                    cond2.Alias = "lastName";
                    cond2.Operation = BoConditionOperation.co_EQUAL;
                    cond2.CondVal = lastName;
                    cond2.BracketCloseNum = 1;

                    return cons;
                }
            }

            Condition cond;
            cond = cons.Add();
            cond.BracketOpenNum = 1;
            cond.Alias = "lastName";
            cond.Operation = BoConditionOperation.co_NOT_NULL;
            cond.BracketCloseNum = 1;

            return cons;
        }

        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                // Any failure, such as a failed lookup or a missing key, yields an empty string
                // instead of an exception.
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData(string.Empty, employeeId)["firstName"];
            }
            catch
            {
                return string.Empty;
            }

        }

        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                // As in GetEmployeeFirstName, any failure returns an empty string.
                // CreateConditionsForChargehandFullName treats that as "no last name" and falls
                // back to its not-null condition.
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
            }
            catch
            {
                return string.Empty;
            }

        }
        private string GetShiftCode(string shiftCode)
        {
            // The shift code is passed on with an empty string as the first argument, as in the
            // employee lookups.
            return CylaLia.ProcessForce.API.Tools.SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The form definition path starts from the process's current directory, so
                // resizing depends on where the application was started.
                this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception) { throw; }
        }

    }
}
