/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_Team", which edit a team
 * document with a charge-hand field (chhFulBox) and a member matrix (teamMemMtx). Most handlers
 * follow the same cycle: create an empty ITeam through UdoFactoryClass, copy the form's values
 * into it with LoadFromForm, change fields on the object, then write it all back with LoadToForm.
 * Choose-from-list handling is split in two. The Before handlers pick which list a name column
 * uses or filter the charge-hand list, and OnChooseFromListAfter applies the picked employee IDs
 * and clears that filter. Resize events pass through a FormRestoreAdjustHelper and a
 * FormResizeInfo built from the form's XML layout.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// This string matches the FormTypeEx compared in HandleEvent, so both must change together.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public TeamEventHandler()
          : base()
        {
            // OnValidateAfter reacts only to changes in these three items; any other item is
            // ignored there.
            this.itemsToValidate = new System.Collections.Generic.List<string>();
            this.itemsToValidate.Add("teamCodBox");
            this.itemsToValidate.Add("chhFulBox");
            this.itemsToValidate.Add("teamMemMtx");
            // The resize layout is loaded before the restore helper is created, and
            // OnFormResizeAfter uses both.
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new global::CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// A link click on a first-name or last-name cell is replayed as a linked click on the
        /// empIdCol cell of the same row. The name columns therefore follow the same link as the
        /// employee ID column.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked);
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source counts matrix loads to skip. Each time it is positive, one
        /// load is cancelled by refusing the bubble event and the count drops by one. For example,
        /// a value of 2 cancels the next two loads and lets the third go ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // If the data source is missing or holds no number, the inner catch swallows
                    // the error and the load proceeds unchanged.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Before the charge-hand list opens, its conditions are rebuilt from the charge-hand ID
        /// currently on the form. OnChooseFromListAfter resets them to null once a choice is made.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    global::CylaLia.ProcessForce.API.Documents.Team.ITeam team = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                    (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions( CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId ));
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Chooses which list the name columns open, based on the clicked row. The row whose number
        /// equals team.Members.Count gets the _MULTI lists, and every other row gets the
        /// single-pick lists. For example, with Members.Count at 3, a click on row 3 uses the multi
        /// lists and a click on row 2 does not.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    global::CylaLia.ProcessForce.API.Documents.Team.ITeam team = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                    (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    SAPbouiCOM.Matrix mem = form.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix;
                    SAPbouiCOM.Column fstNamCol = mem.Columns.Item("fstNamCol");
                    SAPbouiCOM.Column lstNamCol = mem.Columns.Item("lstNamCol");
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
                    // Both branches share these aliases, so the first-name column always takes
                    // firstName and the last-name column lastName from the chosen record.
                    fstNamCol.ChooseFromListAlias = "firstName";
                    lstNamCol.ChooseFromListAlias = "lastName";
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs only when one of the listed items actually changed. The form is then rewritten from
        /// the team object that was loaded from it.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    global::CylaLia.ProcessForce.API.Documents.Team.ITeam team = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                    (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // Emptying the chhFulBox text also resets U_TeamChargehandId to 0, so the
                    // stored ID no longer points at the previous charge-hand.
                    if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value ))
                    {
                        team.U_TeamChargehandId = 0;
                    }

                    (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns at once while the helper has DisableEventAfterResize set. Otherwise the helper
        /// handles the event first, and the XML layout is applied only when the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (formRestoreAdjHelper.DisableEventAfterResize) return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.IChooseFromListEvent cfl = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable chosenValues = cfl.SelectedObjects;
                // SelectedObjects is null when the list closes without a choice, and in that case
                // nothing on the form changes.
                if (chosenValues != null)
                {
                    if (cfl.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used for the charge-hand, even if the
                        // list returned several.
                        int employeeId = Convert.ToInt32(chosenValues.GetValue("empID", 0));

                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        CylaLia.ProcessForce.API.Documents.Team.ITeam team = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                        (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        team.U_TeamChargehandId = employeeId;
                        (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                        // Removes the filter set in OnChooseFromListBefore, so the list stays
                        // unfiltered until that handler sets it again.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // Outside add mode, the form is switched to update mode so the change can
                        // be saved. In add mode it is left as it is.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME" || cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        CylaLia.ProcessForce.API.Documents.Team.ITeam team = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                        (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        for (int i = 0; i < chosenValues.Rows.Count; i++)
                        {
                            int employeeId = Convert.ToInt32(chosenValues.GetValue("empID", i));
                            
                            if (i == 0)
                            {
                                team.Members.SetCurrentLine(cfl.Row - 1 + i);
                            }
                            else
                            {
                                team.Members.Add();
                            }
                            // Each member line is stamped with the team's own code together with
                            // the employee ID.
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = employeeId;
                        }
                        (team as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // Same mode rule as for the charge-hand: leaving add mode untouched,
                        // otherwise forcing update mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// On a form status change, the three charge-hand name data sources are emptied. If one is
        /// missing, the error is swallowed and any data source after it in this order keeps its old
        /// value.
        /// </summary>
        public override void OnFormStatusChanged(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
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
            catch (System.Exception error)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Claims only events from forms whose FormTypeEx is exactly "DORBEFEN_Team".
                return itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a single bracketed condition for the charge-hand list. The exact-last-name filter
        /// applies only when chhFulBox has text and the lookup for the given ID returns a non-empty
        /// last name. In every other case the code falls through to the NOT_NULL filter on
        /// lastName.
        /// </summary>
        private  SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();

            // if Full Name of chargehand is entered than searching Employee by Last Name of the chargehand
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
            {
                // An empty result here, whether from a failed lookup or a blank name, sends the
                // code to the fallback filter instead of matching on an empty last name.
                string employeeLastName = GetEmployeeLastName(employeeId);
                if (!string.IsNullOrEmpty(employeeLastName))
                {
                    SAPbouiCOM.Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "lastName";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = employeeLastName;
                    condition.BracketCloseNum = 1;

                    return conditions;
                }
            }

            // otherwise searching Employee excluding employees without Last Name
            {
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "lastName";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
                condition.BracketCloseNum = 1;

                return conditions;
            }
        }
        /// <summary>
        /// Both name lookups return an empty string instead of propagating any exception thrown by
        /// EmployeeTools.GetEmployeeData or by reading the key from its result.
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
        /// Passes the shift code to SchedulingTools.GetShiftTableCode with an empty first argument,
        /// as the employee lookups above also do.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path starts from the process's current directory, so the file found
                // depends on the working directory at the time the handler is constructed.
                this.formresizer = new global::CylaLia.Core.UI.Tools.FormResizeInfo(string.Concat(System.Environment.CurrentDirectory, "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml"));
            }
            catch (System.Exception error)
            {
                throw;
            }
        }
    }
}
