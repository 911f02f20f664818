/*
 * Handles UI events for forms of type DORBEFEN_Team. It forwards name-column links to the
 * employee-ID cell, skips matrix loads while a "Load" counter in a user data source is positive,
 * and filters and applies choose-from-list picks for the chargehand and team members. Most
 * handlers make the same round trip: create a blank Team document through the factory, fill it
 * with LoadFromForm, change fields, then write it back with LoadToForm. The picker handler picks
 * single or multi lists before a list opens, and the after-handler writes each picked employee
 * into member lines. Resizing goes first to a restore helper, then to a resizer built from the
 * form's XML file.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemsToValidate holds the item UIDs whose validate-after events trigger a round trip
        /// through the Team document in OnValidateAfter.
        /// </summary>
        public TeamEventHandler()
        {
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            InitializeFormResizeInfo();

            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// A link press on either name column becomes a linked click on the empIdCol cell of the
        /// same row, so the link follows the employee ID rather than the name.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ((itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row) as SAPbouiCOM.Cell).Click(SAPbouiCOM.BoCellClickType.ct_Linked);
            }
        }

        /// <summary>
        /// Blocks matrix loads while the "Load" data source holds a positive count, lowering it
        /// once per blocked event. For example, "2" blocks the next two loads, leaving "1" and then
        /// "0". A missing data source or non-numeric value throws and is swallowed, so the load
        /// goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;

            form = itemEvent.CurrentForm;

            try
            {
                int count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (count > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Before the chargehand list opens, its conditions are rebuilt from the chargehand id held
        /// by a Team loaded from the current form.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;

            form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                API.Core.UIUDOBean team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Core.UIUDOBean;
                team.LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, (team as API.Documents.Team.ITeam).U_TeamChargehandId));
            }
        }

        /// <summary>
        /// The clicked row is compared with the member count to choose the lists. With 3 members,
        /// row 3 gets the multi-select lists and rows 1–2 get the single ones.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;

            form = itemEvent.CurrentForm;

            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                API.Core.UIUDOBean team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Core.UIUDOBean;
                team.LoadFromForm(form);
                SAPbouiCOM.Matrix matrix = form.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column fstNamCol = matrix.Columns.Item("fstNamCol");
                SAPbouiCOM.Column lstNamCol = matrix.Columns.Item("lstNamCol");
                if (itemEvent.Row == (team as API.Documents.Team.ITeam).Members.Count)
                {
                    fstNamCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    lstNamCol.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    fstNamCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    lstNamCol.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }
                // The aliases tie the chosen list's result to the firstName and lastName fields of
                // the picked record.
                fstNamCol.ChooseFromListAlias = "firstName";
                lstNamCol.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        { }

        /// <summary>
        /// Runs only for changed items named in itemsToValidate. Emptying chhFulBox resets the
        /// chargehand id to 0 before LoadToForm. Other listed items make the same round trip
        /// unchanged, so the form is refreshed from the document.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;

            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                form = itemEvent.CurrentForm;
                API.Core.UIUDOBean team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Core.UIUDOBean;
                team.LoadFromForm(form);
                if (itemEvent.ItemUID == "chhFulBox" && String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
                {
                    (team as API.Documents.Team.ITeam).U_TeamChargehandId = 0;
                }

                (team as API.Core.UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// While the helper's DisableEventAfterResize flag is set, the whole event is skipped.
        /// Otherwise the helper runs first, and the resizer runs only on a visible form.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;

            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        /// <summary>
        /// Does nothing when SelectedObjects is null. Chargehand picks and member picks are handled
        /// separately, and in both cases the form moves to update mode unless it is in add or find
        /// mode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent;
            SAPbouiCOM.DataTable selectedValues;
            int employeeID;

            cflEvent = itemEvent.CFL_Event;
            selectedValues = cflEvent.SelectedObjects;

            if (selectedValues != null)
            {
                if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // Only the first selected row's empID is used for the chargehand.
                    employeeID = Convert.ToInt32(selectedValues.GetValue("empID", 0));

                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    API.Core.UIUDOBean team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Core.UIUDOBean;
                    team.LoadFromForm(form);
                    ((API.Documents.Team.ITeam)team).U_TeamChargehandId = employeeID;
                    ((API.Core.UIUDOBean)team).LoadToForm(form);

                    // Removes the filter set in OnChooseFromListBefore once a pick has been
                    // applied.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                        cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    API.Core.UIUDOBean team = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Core.UIUDOBean;
                    team.LoadFromForm(form);
                    for (int i = 0; i < selectedValues.Rows.Count; i++)
                    {
                        employeeID = Convert.ToInt32(selectedValues.GetValue("empID", i));
                        if (i == 0)
                        {
                            (team as API.Documents.Team.ITeam).Members.SetCurrentLine(cflEvent.Row - 1 + i);
                        }
                        else
                        {
                            (team as API.Documents.Team.ITeam).Members.Add();
                        }

                        (team as API.Documents.Team.ITeam).Members.U_TeamCode = (team as API.Documents.Team.ITeam).U_TeamCode;
                        (team as API.Documents.Team.ITeam).Members.U_EmpId = employeeID;

                    }
                    (team as API.Core.UIUDOBean).LoadToForm(form);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the three chargehand name data sources whenever the form status changes. A
        /// missing data source throws and is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form;

            form = menuEvent.CurrentForm;

            try
            {
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool handled;

            // Only forms of type DORBEFEN_Team are handled here.
            handled = itemEvent.FormTypeEx == "DORBEFEN_Team";

            return handled;
        }

        /// <summary>
        /// If chhFulBox has text and the employee's last name resolves, the list is filtered to
        /// that exact last name. Otherwise the filter is only "lastName is not null". For example,
        /// id 0 or a failed lookup gives the not-null filter.
        /// </summary>
        private SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();

            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
            {
                var lastName = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(lastName))
                {
                    var condition = conditions.Add();

                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = lastName;
                    condition.BracketCloseNum = 1;

                    return conditions;
                }
            }

            // This fallback condition is also reached when the lookup returns an empty name.
            var cond = conditions.Add();

            cond.BracketOpenNum = 1;
            cond.Alias = "lastName";
            cond.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
            cond.BracketCloseNum = 1;

            return conditions;
        }

        /// <summary>
        /// Any error from the employee lookup, including a missing key, gives an empty string.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                return API.Tools.EmployeeTools.GetEmployeeData(string.Empty, employeeId)["firstName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Like GetEmployeeFirstName, errors give an empty string, which
        /// CreateConditionsForChargehandFullName treats as "no name".
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                return API.Tools.EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            return API.Tools.SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the form XML must be
            // found relative to it at run time.
            this.formresizer = new FormResizeInfo(global::System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
