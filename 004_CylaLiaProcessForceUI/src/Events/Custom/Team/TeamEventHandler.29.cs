/*
 * Handles item and menu events for the team form. Most handlers follow one pattern: get a new
 * ITeam document from the factory, fill it from the form with LoadFromForm, change it, then write
 * it back with LoadToForm. Choose From List events set the team's chargehand or member rows.
 * Picker clicks pick single or multi-select lists for the name columns. Matrix loads are held back
 * while the "Load" counter is positive, and resizing goes through formRestoreAdjHelper and
 * formresizer, which the constructor builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events.ServiceArgs;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// The form type given here is the same string HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        #region Construction

        public TeamEventHandler()
            : base()
        {
            // Item UIDs that cause OnValidateAfter to reload the team and write it back to the
            // form when their value has changed.
            itemsToValidate = new List<string>();

            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");

            // formresizer must be built here, before OnFormResizeAfter can call Resize on it.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        #endregion

        #region Matrix events

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A linked click on either name column is passed on to the empIdCol cell in the
                // same row, so the link opens from the employee ID column.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).
                        Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
            }
            catch (Exception) { throw; }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form f = itemEvent.CurrentForm;
                try
                {
                    // "Load" holds a counter. Each matrix load is cancelled while it is positive,
                    // and the counter drops by one each time, so a value of 2 suppresses the next
                    // two loads. A missing or non-numeric value is swallowed and the load goes
                    // ahead.
                    int initVal = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                    if (initVal > 0)
                    {
                        SetBubbleEvent(false);
                        f.DataSources.UserDataSources.Item("Load").Value = (initVal-1).ToString();
                    }
                }
                catch ( Exception )
                {
                   
                }

            }
            catch (Exception) {
                throw;
            }
        }

        #endregion

        #region Choose From List

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //For example filtering or changing datasource before opening Choose From List window
            try
            {
                Form f = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The team is read from the form so the chargehand id used for the filter is
                    // the one currently shown, even if it has not been saved.
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(f);

                    // The filter is rebuilt every time the list opens, because
                    // OnChooseFromListAfter clears it after a selection.
                    f.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(f, team.U_TeamChargehandId));
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Jeżeli Kliknięte zostało w kolumne z przycisiem linked
                Form f = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(f);

                    Matrix teamMtx = f.Items.Item("teamMemMtx").Specific as Matrix;
                    Column fstNamCol = teamMtx.Columns.Item("fstNamCol");
                    Column lstNamCol = teamMtx.Columns.Item("lstNamCol");

                    // If the clicked row number equals the member count, the multi-select lists
                    // are used so several employees can be picked at once, and
                    // OnChooseFromListAfter adds extra rows for them. For example, with 3 members,
                    // clicking row 3 selects the _MULTI lists.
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

                    // The aliases are set in both cases, so the value the list returns matches the
                    // column it was opened from.
                    fstNamCol.ChooseFromListAlias = "firstName";
                    lstNamCol.ChooseFromListAlias = "lastName";
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed values of the listed items trigger a round-trip, so other edits do
                // not reload the document.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form f = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_TEAM) as ITeam;
                    (team as UIUDOBean).LoadFromForm(f);

                    // When the chargehand name box is cleared, the stored id is set to 0 before
                    // writing back, so the form keeps no id without a name.
                    if (itemEvent.ItemUID == "chhFulBox" && String.IsNullOrEmpty((f.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }

                    (team as UIUDOBean).LoadToForm(f);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's DisableEventAfterResize flag is set, resize events are
                // ignored completely.
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {
                    Form f = itemEvent.CurrentForm;
                    formRestoreAdjHelper.OnFormResize(f, ref itemEvent);
                    // The layout is only recalculated for a visible form.
                    if (f.Visible) formresizer.Resize(ref f);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                SAPbouiCOM.DataTable dt = oCFLEvent.SelectedObjects;

                // When no selection is returned the table is null and nothing is changed.
                if (dt != null)
                {
                    if (oCFLEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used, because a team has a single
                        // chargehand.
                        int empId = Convert.ToInt32((dt.GetValue("empID", 0)));

                        Form f = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_TEAM) as ITeam;
                        (team as UIUDOBean).LoadFromForm(f);
                        team.U_TeamChargehandId = empId;
                        (team as UIUDOBean).LoadToForm(f);

                        // The filter is removed after a pick; OnChooseFromListBefore builds it
                        // again on the next open.
                        f.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // Changing the data puts an existing record into update mode, while a form
                        // in add mode stays in add mode.
                        if (f.Mode != BoFormMode.fm_ADD_MODE) f.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || oCFLEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                        oCFLEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI"  || oCFLEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form f = itemEvent.CurrentForm;

                        ITeam team = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_TEAM) as ITeam;
                        (team as UIUDOBean).LoadFromForm(f);

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            int empId = Convert.ToInt32((dt.GetValue("empID", i)));
                            if (i == 0)
                            {
                                team.Members.SetCurrentLine(oCFLEvent.Row-1 + i);
                            }
                            else
                            {
                                team.Members.Add();
                            }
                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = empId;
                        }

                        (team as UIUDOBean).LoadToForm(f);

                        if (f.Mode != BoFormMode.fm_ADD_MODE) f.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception) { throw; }
        }
        #endregion

        #region Menu events
        /// <summary>
        /// When the form status changes, the chargehand name user data sources are emptied. If a
        /// source is missing, the error is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form f = menuEvent.CurrentForm;
                //Reset additionals field
                try
                {
                    f.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                    f.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                    f.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;
                }
                catch( Exception )
                {
                }
            }
            catch (Exception) { throw; }
        }
        #endregion

        #region IEventHandler Members

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the DORBEFEN_Team form type are handled.
            bool flag = (itemEvent.FormTypeEx=="DORBEFEN_Team");
            return flag;
        }

        #endregion

        #region Methods

        /// <summary>
        /// If chhFulBox has a value and the employee's last name can be found, the list is filtered
        /// to that last name. Otherwise it only requires a non-null last name, which covers add
        /// mode, a team without a chargehand, or a failed lookup.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId) 
        {
            Conditions oConditions = new Conditions();
            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value)) //case for update mode
            {
                string lastName = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(lastName))
                {
                    Condition oCond = oConditions.Add();
                    oCond.BracketOpenNum = 1;
                    oCond.Alias = "lastName";
                    oCond.Operation = BoConditionOperation.co_EQUAL;
                    oCond.CondVal = lastName;
                    oCond.BracketCloseNum = 1;
                    return oConditions;
                }
            }

            //case for add mode or for update mode when team has no Chargehand
            Condition oCond1 = oConditions.Add();
            oCond1.BracketOpenNum = 1;
            oCond1.Alias = "lastName";
            oCond1.Operation = BoConditionOperation.co_NOT_NULL;
            oCond1.BracketCloseNum = 1;

            return oConditions;
        }

        private String GetEmployeeFirstName(int employeeId)
        {
            try
            {
                // Any lookup error gives an empty string, which callers treat as "not found".
                return EmployeeTools.GetEmployeeData(employeeId: employeeId)["firstName"];
            }
            catch
            {
                return "";
            }
        }

        private String GetEmployeeLastName(int employeeId)
        {
            try
            {
                // An empty result makes CreateConditionsForChargehandFullName use the not-null
                // filter.
                return EmployeeTools.GetEmployeeData(employeeId: employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        private String GetShiftCode(String shiftCode)
        {
            // The lookup is made by shift identifier alone, with an empty employee code.
            return SchedulingTools.GetShiftTableCode(employeeCode: String.Empty, shiftIdentyficator: shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout file is found
            // relative to wherever the add-on was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }

        #endregion
    }
}
