/*
 * Drives the SAP Business One UI events for forms of type "DORBEFEN_Team", where a team's
 * chargehand and member list are edited. Most handlers create a fresh Team document through the
 * UDO factory, load it from the form, change fields on it, and write it back. The form's data
 * sources are therefore the only state that carries from one event to the next. Choose-from-list
 * work runs in two stages: before-events set conditions or pick which list a member column uses,
 * and after-events copy the chosen employee IDs into the document and put the form into update
 * mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Registers the handler for the "DORBEFEN_Team" form type; HandleEvent applies the same filter
    /// to each item event.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The three item UIDs listed here are the only ones whose changed values OnValidateAfter
        /// pushes through the Team document; the resize layout is loaded before the restore helper
        /// is created.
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
            try
            {
                // A link click on either name column is turned into a linked click on the same
                // row's empIdCol cell, so the employee link always opens from the ID column.
                if (itemEvent.ColUID == "fstNamCol" | itemEvent.ColUID == "lstNamCol")
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
            }
            catch (Exception ex)
            {
                // Rethrows unchanged; the catch adds no handling, a pattern repeated in every
                // handler below.
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown: while it is above zero,
                    // each matrix load is cancelled and the count drops by one, so a value of "2"
                    // suppresses the next two loads.
                    int loadCounter = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCounter > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                    }
                }

                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Before the chargehand list opens, the current chargehand ID is read from the
                // form so the list can be filtered to that employee's last name.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    ((UIUDOBean)team).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "fstNamCol" | itemEvent.ColUID == "lstNamCol")
                {
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    ((UIUDOBean)team).LoadFromForm(form);
                    var matrix = form.Items.Item("teamMemMtx").Specific as Matrix;
                    var fstNamCol = matrix.Columns.Item("fstNamCol");
                    var lstNamCol = matrix.Columns.Item("lstNamCol");
                    // Only the row equal to the member count gets the multi-select lists, so
                    // several employees can be picked at once there; with three member lines, row
                    // 3 gets the multi lists and rows 1 and 2 get the single-select ones.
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
                    // The aliases are set on every picker click, whichever list was assigned
                    // above.
                    fstNamCol.ChooseFromListAlias = "firstName";
                    lstNamCol.ChooseFromListAlias = "lastName";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when one of the tracked items has actually changed; the form is then
                // round-tripped through the Team document.
                if (itemEvent.ItemChanged && this.itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    ((UIUDOBean)team).LoadFromForm(form);
                    // When the chargehand name box is cleared, the ID is reset to 0 so the old
                    // chargehand ID is not written back to the form.
                    if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }
                    ((UIUDOBean)team).LoadToForm(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // When the restore helper has set this flag, the event is ignored. Otherwise the
                // helper handles the event first, and the layout resizer runs only on a visible
                // form.
                if (this.formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                    this.formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cFlEvent = itemEvent.CFL_Event;
                var chosenValues = cFlEvent.SelectedObjects;
                // When SelectedObjects is null, neither list branch runs and the form is left
                // unchanged.
                if (chosenValues != null)
                {
                    if (cFlEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used; the chargehand is a single
                        // employee.
                        int employeeID = System.Convert.ToInt32(chosenValues.GetValue("empID", 0));
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        ((UIUDOBean)team).LoadFromForm(form);
                        team.U_TeamChargehandId = employeeID;
                        ((UIUDOBean)team).LoadToForm(form);

                        // Removes the last-name filter set in OnChooseFromListBefore, which sets
                        // it again the next time the list opens.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                        // A form in add mode stays in add mode; in any other mode the edit
                        // switches it to update mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cFlEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cFlEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" || cFlEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cFlEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        ((UIUDOBean)team).LoadFromForm(form);
                        for (int i = 0; i < chosenValues.Rows.Count; i++)
                        {
                            int employeeID = System.Convert.ToInt32(chosenValues.GetValue("empID", i));
                            if (i == 0)
                                team.Members.SetCurrentLine(cFlEvent.Row - 1 + i);
                            else
                                team.Members.Add();
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = employeeID;
                        }
                        ((UIUDOBean)team).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    // On a status change, the three chargehand name data sources are emptied. A
                    // failure here, such as a missing data source, is swallowed so the status
                    // change is not interrupted.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for events from forms whose type is "DORBEFEN_Team".
                return (string)itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Always returns one bracketed condition on lastName. It requires equality with the
        /// chargehand's last name when the name box has text and a last name is found; otherwise it
        /// requires only that lastName is not null. A failed lookup returns "", which also falls
        /// back to the not-null filter.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            Conditions conditions = new Conditions() as Conditions;

            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string lastName = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(lastName))
                {
                    Condition condition1 = conditions.Add();
                    condition1.BracketOpenNum = 1;
                    condition1.Alias = "lastName";
                    condition1.Operation = BoConditionOperation.co_EQUAL;
                    condition1.CondVal = lastName;
                    condition1.BracketCloseNum = 1;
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
            try
            {
                // Any exception from the lookup or a missing "firstName" key gives "" instead of
                // propagating.
                return EmployeeTools.GetEmployeeData("", employeeId)["firstName"];
            }
            catch { return ""; }
        }

        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                // Same fallback as the first-name lookup: any failure gives "", which
                // CreateConditionsForChargehandFullName treats as no last name.
                return EmployeeTools.GetEmployeeData("", employeeId)["lastName"];
            }
            catch { return ""; }
        }

        private String GetShiftCode(string shiftCode)
        {
            // Passes the shift code straight to SchedulingTools with an empty first argument and
            // returns its result unchanged.
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML is resolved against the process's current directory at
                // construction, so the resizer depends on the working directory at that moment.
                this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
