/*
 * Handles item and menu events for forms of type "DORBEFEN_Team", keeping a Team document, its
 * chargehand and its member matrix in step with the form. Most handlers read the form into a Team
 * object with LoadFromForm, change fields on it, and write it back with LoadToForm, so the form
 * and the object exchange data on every edit. The chargehand choose-from-list is filtered before
 * it opens, and its filter is reset after a selection. The member pickers switch between single
 * and multi-select lists depending on the row clicked. Resize events go through a restore helper
 * and a layout resizer built from the form's XML file.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.BaseTypes;
using CylaLia.ProcessForce.API.Tools;
using System.Collections.Generic;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only changes to these three items trigger the form round trip in OnValidateAfter. The
        /// resizer and restore helper are created here so they exist before the first resize event
        /// arrives.
        /// </summary>
        public TeamEventHandler() : base()
        {
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");

            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A link click on either name column is turned into a linked click on the employee
                // id cell of the same row, so both names open the same record as the id.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    Matrix matrix = (Matrix)itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific;
                    Cell linkCell = matrix.Columns.Item("empIdCol").Cells.Item(itemEvent.Row);
                    linkCell.Click(BoCellClickType.ct_Linked, 0);
                }
            }
            catch
            { throw; }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown. With "2", the next two
                    // matrix loads each call SetBubbleEvent(false) and lower it to 1, then 0.
                    // After that nothing is done. A missing source or a non-numeric value lands in
                    // the empty catch, and the event is left alone.
                    int loadTimes = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadTimes > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadTimes - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch
            { throw; }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The list's conditions are rebuilt from the chargehand id currently on the
                    // form each time, just before the list opens.
                    ITeam tmUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                    (tmUDO as UIUDOBean).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, tmUDO.U_TeamChargehandId));
                }
            }
            catch
            { throw; }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    ITeam tmUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                    (tmUDO as UIUDOBean).LoadFromForm(form);
                    Matrix matrix = (Matrix)form.Items.Item("teamMemMtx").Specific;
                    Column fstNamCol = matrix.Columns.Item("fstNamCol");
                    Column lstNamCol = matrix.Columns.Item("lstNamCol");

                    // Clicking the row whose number equals Members.Count uses the multi-select
                    // lists, and any other row uses the single-select ones. For example, with 3
                    // members, row 3 gets the multi variants and rows 1 and 2 do not. Both
                    // branches bind the columns to the same aliases.
                    if (itemEvent.Row == tmUDO.Members.Count)
                    {
                        fstNamCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        lstNamCol.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        fstNamCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        lstNamCol.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }
                    fstNamCol.ChooseFromListAlias = "firstName";
                    lstNamCol.ChooseFromListAlias = "lastName";
                }
            }
            catch
            { throw; }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Nothing happens unless the value actually changed and the item is one of the
                // three listed in the constructor.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam tmUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                    (tmUDO as UIUDOBean).LoadFromForm(form);

                    // Emptying the chargehand name box also resets the stored chargehand id to 0
                    // before the object is written back, so the id does not outlive the visible
                    // name.
                    if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                        tmUDO.U_TeamChargehandId = 0;

                    (tmUDO as UIUDOBean).LoadToForm(form);
                }
            }
            catch
            { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper reports that events after resize are disabled, the
                // whole handler is skipped, including the helper's own OnFormResize.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                Form Form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(Form, ref itemEvent);
                // Layout is recalculated only for a visible form. A hidden form still goes through
                // the restore helper.
                if (Form.Visible == true)
                    formresizer.Resize(ref Form);
            }
            catch
            { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFLEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
                DataTable dataTable = CFLEvent.SelectedObjects;

                if (dataTable != null)
                {
                    if (CFLEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used, because a team has a single
                        // chargehand.
                        int empID = Convert.ToInt32(dataTable.GetValue("empID", 0));
                        Form form = itemEvent.CurrentForm;
                        ITeam tmUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                        (tmUDO as UIUDOBean).LoadFromForm(form);
                        tmUDO.U_TeamChargehandId = empID;
                        (tmUDO as UIUDOBean).LoadToForm(form);
                        // Clearing the conditions here means a later open starts unfiltered until
                        // OnChooseFromListBefore sets them again.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // Editing an existing record moves the form to update mode, while a record
                        // still being added stays in add mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (CFLEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                        CFLEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" || CFLEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                            CFLEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form form = itemEvent.CurrentForm;
                        ITeam tmUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Team) as ITeam;
                        (tmUDO as UIUDOBean).LoadFromForm(form);

                        // The first selected employee overwrites the clicked line, found by
                        // converting the 1-based matrix row to a 0-based index. Each further
                        // employee is appended as a new line. For example, picking three employees
                        // from row 3 replaces line index 2 and adds two lines. Every line written
                        // gets the header's team code and the employee id.
                        for (int iii = 0; iii < dataTable.Rows.Count; iii++)
                        {
                            int empID = Convert.ToInt32(dataTable.GetValue("empID", iii));
                            if (iii == 0)
                                tmUDO.Members.SetCurrentLine(CFLEvent.Row - 1 + iii);
                            else
                                tmUDO.Members.Add();

                            tmUDO.Members.U_TeamCode = tmUDO.U_TeamCode;
                            tmUDO.Members.U_EmpId = empID;
                        }
                        (tmUDO as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch
            { throw; }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;
                try
                {
                    // The three chargehand name sources are blanked on a form status change. If
                    // any of them is missing, the exception is swallowed and any sources after it
                    // stay as they were.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;
                }
                catch (Exception)
                {
                }
            }
            catch
            { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool res;

            // This handler only takes events whose FormTypeEx is "DORBEFEN_Team".
            res = itemEvent.FormTypeEx == "DORBEFEN_Team";

            return res;
        }

        /// <summary>
        /// Builds one bracketed condition on "lastName". When the chargehand box has text and the
        /// id resolves to a non-empty last name, the result is an equality match on that name.
        /// Otherwise it is a not-null test, which leaves the list unfiltered by name. For example,
        /// an empty box or a failed lookup both give the not-null condition.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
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

        private string GetEmployeeFirstName(int employeeId)
        {
            // Any failure of the lookup, including a result without the "firstName" key, gives an
            // empty string instead of an exception.
            try
            {
                Dictionary<string, string> empData = EmployeeTools.GetEmployeeData("", employeeId);
                return empData["firstName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetEmployeeLastName(int employeeId)
        {
            // Returns an empty string on any failure, which CreateConditionsForChargehandFullName
            // treats the same as having no name to filter on.
            try
            {
                Dictionary<string, string> empData = EmployeeTools.GetEmployeeData("", employeeId);
                return empData["lastName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Passes the shift code straight to SchedulingTools with an empty first argument and
        /// returns its table code unchanged.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            string shiftTableCode = SchedulingTools.GetShiftTableCode("", shiftCode);
            return shiftTableCode;
        }

        #region ResizeForm
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is relative to the process's current directory, so the
                // resizer depends on the working directory at the time the handler is constructed.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch
            { throw; }
        }
        #endregion
    }
}
