/*
 * Handles the SAP Business One UI events of the team maintenance form, whose form type is
 * "DORBEFEN_Team". Most handlers follow one pattern: create an empty team document through the
 * factory, fill it with LoadFromForm, change its chargehand ID or member lines, then push it back
 * with LoadToForm. Choose-from-list handling runs in two steps. The picker or before-event
 * prepares which list opens and its filter, and the after-event writes the chosen employee IDs
 * into the document. Resizing goes through the shared restore helper and a resizer that is built
 * from the form's XML definition in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // Item UIDs whose validation OnValidateAfter processes. Only membership matters,
            // because the check uses Contains.
            itemsToValidate = new List<String>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // The resizer is built here, so a failure to read the form XML is thrown out of the
            // constructor.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        public override void OnMatrixLinkPressedBefore(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // A link arrow on either name column is redirected as a linked click on the
                // empIdCol cell of the same row, so the link opens from the employee ID.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
                }
            }
            #region Catch                
            catch (Exception ex)
            {

                throw;
            }
            #endregion
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                #region Update Load count
                // The "Load" user data source works as a counter of matrix loads to suppress. With
                // a value of 2, the next two load events are cancelled and the counter drops to 1
                // and then to 0, after which loads run normally. A missing data source or a
                // non-numeric value, such as an empty string, throws inside this inner try, is
                // ignored, and leaves the event unsuppressed.
                try
                {
                    var loadNo = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadNo > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadNo - 1).ToString();
                    }
                }
                catch (Exception ex)
                {
                }
                #endregion
            }
            #region Catch                
            catch (Exception ex)
            {

                throw;
            }
            #endregion
        }
        public override void OnChooseFromListBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Before the chargehand list opens, it is filtered by the chargehand ID currently
                // held on the form, so the document is loaded from the form first.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions((CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId)));
                }
            }
            #region Catch                
            catch (Exception ex)
            {
                throw;
            }
            #endregion
        }
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    var matrix = form.Items.Item("teamMemMtx").Specific as Matrix;
                    var firstNameColumn = matrix.Columns.Item("fstNamCol");
                    var lastNameColumn = matrix.Columns.Item("lstNamCol");
                    // Clicking the row whose number equals team.Members.Count switches both name
                    // columns to the multi-select lists, so several employees can be picked at
                    // once. Any other row uses the single-select lists and replaces just that
                    // member. For example, with 3 members, row 3 gets the multi lists and row 2
                    // the single ones.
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
                    // The aliases are the same in both branches. Selection matches on the
                    // employee's firstName or lastName field.
                    firstNameColumn.ChooseFromListAlias = "firstName";
                    lastNameColumn.ChooseFromListAlias = "lastName";
                }
            }
            #region Catch                
            catch (Exception ex)
            {
                throw;
            }
            #endregion
        }
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            #region Catch                
            catch (Exception ex)
            {

                throw;
            }
            #endregion
        }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only items in itemsToValidate whose value really changed are processed. Other
                // items are round-tripped form to document to form, which lets the document apply
                // its own logic to the form values.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    var ud = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM) as ITeam;
                    (ud as UIUDOBean).LoadFromForm(form);
                    // Clearing the chargehand box resets the stored chargehand ID to 0, so no
                    // stale employee stays linked to the team.
                    if (itemEvent.ItemUID == "chhFulBox")
                    {
                        var empIdFromForm = (form.Items.Item("chhFulBox").Specific as EditText).Value;
                        if (string.IsNullOrEmpty(empIdFromForm))
                            ud.U_TeamChargehandId = 0;
                    }

                    (ud as UIUDOBean).LoadToForm(form);
                }
            }
            #region Catch   
            catch (Exception ex)
            {
                throw;
            }
            #endregion
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            #region Catch                
            catch (Exception ex)
            {

                throw;
            }
            #endregion
        }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper disables post-resize handling, both the helper and the
                // resizer are skipped.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // Items are repositioned only while the form is visible.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            #region Catch                
            catch (Exception ex)
            {

                throw;
            }
            #endregion
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent ev = itemEvent.CFL_Event;
                var dt = ev.SelectedObjects;
                // A null SelectedObjects table means nothing was chosen, so the form is left
                // untouched.
                if (dt != null)
                {
                    if (ev.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used, because a team has a single
                        // chargehand.
                        var empId = Convert.ToInt32(dt.GetValue("empID", 0));
                        var form = itemEvent.CurrentForm;
                        var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);
                        team.U_TeamChargehandId = empId;
                        (team as UIUDOBean).LoadToForm(form);
                        // The filter set in OnChooseFromListBefore is removed, so the list is
                        // unfiltered unless the before-event sets it again.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // Marks the form as changed so the update can be saved. A form in add mode
                        // stays in add mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (ev.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || ev.ChooseFromListUID == "CFL_MEM_LASTNAME" || ev.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || ev.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        var form = itemEvent.CurrentForm;
                        var team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);
                        // The first selected employee overwrites the clicked line, at index ev.Row
                        // - 1 (the matrix row is one-based). Each further employee is appended as
                        // a new line. For example, picking three employees on row 3 fills line
                        // index 2 and adds two lines. Every line touched receives the header team
                        // code.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            var empId = Convert.ToInt32(dt.GetValue("empID", i));
                            if (i == 0)
                                team.Members.SetCurrentLine(ev.Row - 1 + i);
                            else
                                team.Members.Add();
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = empId;
                        }
                        (team as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            #region Catch                
            catch (Exception ex)
            {
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Builds a single bracketed condition on lastName. If the chargehand box has text and the
        /// employee's last name can be found, the list is limited to that last name. Otherwise,
        /// including an empty box or a failed lookup, it allows every employee with a non-null last
        /// name. For example, ID 12 with last name L shows only employees named L.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            Conditions conds = new Conditions();
            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                var lastName = this.GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(lastName))
                {
                    Condition con = conds.Add();
                    con.BracketOpenNum = 1;
                    con.Alias = "lastName";
                    con.Operation = BoConditionOperation.co_EQUAL;
                    con.CondVal = lastName;
                    con.BracketCloseNum = 1;
                    return conds;
                }
            }
            var cond = conds.Add();
            cond.BracketOpenNum = 1;
            cond.Alias = "lastName";
            cond.Operation = BoConditionOperation.co_NOT_NULL;
            cond.BracketCloseNum = 1;
            return conds;
        }
        /// <summary>
        /// Any exception from the lookup, such as an unknown ID or a missing key, yields an empty
        /// string instead of propagating.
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
        /// Returns an empty string on any lookup failure, which makes
        /// CreateConditionsForChargehandFullName fall back to the not-null filter.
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
        /// Passes the shift code to SchedulingTools with an empty first argument and returns its
        /// result unchanged.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is relative to the process's current working directory, so the form XML
                // is found only if the application runs from the expected folder.
                formresizer = new FormResizeInfo(global::System.Environment.CurrentDirectory + @"\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            #region Catch                
            catch (Exception ex)
            {

                throw;
            }
            #endregion
        }
        /// <summary>
        /// When the form status changes, the three user data sources holding the chargehand's
        /// first, last and full name are blanked. Any failure, such as a data source not existing
        /// on the form, is ignored so the rest of the event goes on.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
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
            #region Catch                
            catch (Exception ex)
            {

                throw;
            }
            #endregion
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_Team are handled.
                return itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            #region Catch
            catch (Exception)
            {
                throw;
            }
            #endregion
        }
    }
}
