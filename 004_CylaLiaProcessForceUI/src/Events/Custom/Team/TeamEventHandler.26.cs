/*
 * Handles SAP Business One UI events for the team form (form type DORBEFEN_Team): it filters and
 * applies choose-from-list picks for the chargehand and the team members, refreshes data after
 * validation, redirects matrix link clicks and relays resize events. Most handlers follow the same
 * round trip. They create an empty team document through UdoFactoryClass, fill it from the form
 * with LoadFromForm, change fields, and write it back with LoadToForm, so the form holds the data
 * between events. The constructor prepares the list of validated items, the resizer and the
 * restore helper that later handlers rely on, and HandleEvent limits handling to forms of type
 * DORBEFEN_Team.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Tools.Extensions.SBO.Forms;
using CylaLia.Core.Languages;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.Enums.Matrix;
using CylaLia.Core.UI.Events.Enums;
using CylaLia.Core.UI.Events.EventHelpers;
using CylaLia.ProcessForce.API.Core.UIUDO;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.Team;
using CylaLia.ProcessForce.API.Documents.Team;
using SAPbobsCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.ProcessForceCore.Constants;
using CylaLia.Core.ProcessForceCore;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Events;
using CylaLia.Core.DI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler()
        {
            // OnValidateAfter only rebuilds the document when the validated item is one of these
            // IDs: the team code box, the chargehand full-name box or the members matrix.
            itemsToValidate = new System.Collections.Generic.List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");

            // This must run in the constructor because OnFormResizeAfter calls formresizer.Resize
            // without checking it for null.
            InitializeFormResizeInfo();

            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// A link click in the first or last name column is passed on as a linked click on the
        /// employee ID cell of the same row, so the link action runs on the employee ID.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked, 0);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown. While it is above zero,
                    // each matrix load is cancelled and the counter drops by one, so a value of 2
                    // blocks the next two loads and lets the third through. A missing source or a
                    // non-numeric value throws and is swallowed, and then the load goes ahead.
                    int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }
                }
                catch (Exception) { }

            }
            catch (Exception)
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
                    // The current form data is loaded so the filter can use the chargehand ID that
                    // is already on the form.
                    var result = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TeamType) as ITeam;
                    (result as UIUDOBean).LoadFromForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, result.U_TeamChargehandId));
                }
            }
            catch (Exception)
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
                    var result = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TeamType) as ITeam;
                    (result as UIUDOBean).LoadFromForm(form);

                    var matrix = (form.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix);
                    SAPbouiCOM.Column column1 = matrix.Columns.Item("fstNamCol");
                    SAPbouiCOM.Column column2 = matrix.Columns.Item("lstNamCol");

                    // The row whose number equals Members.Count gets the multi-select lists, so
                    // several employees can be picked at once; any other row gets the
                    // single-select lists. For example, with Members.Count at 3, row 3 uses the
                    // _MULTI lists and rows 1 and 2 use the single ones.
                    if (itemEvent.Row == result.Members.Count)
                    {
                        //wielu
                        column1.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        column2.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        //pojedynczy
                        column1.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        column2.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }
                    // The aliases name the employee field each column takes from the chosen
                    // record, whichever list was attached.
                    column1.ChooseFromListAlias = "firstName";
                    column2.ChooseFromListAlias = "lastName";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged skips validations where nothing was edited.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    var teamDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TeamType) as ITeam;
                    (teamDocument as UIUDOBean).LoadFromForm(form);
                    // An emptied chargehand name box resets the stored chargehand ID to 0 before
                    // the write-back, so the old ID does not stay on the form.
                    if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
                    {
                        teamDocument.U_TeamChargehandId = 0;
                    }
                    (teamDocument as UIUDOBean)?.LoadToForm(form);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper raises this flag, resize events are ignored entirely, including
                // the layout pass.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The layout is recalculated only for a visible form.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cflevent;
                cflevent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                SAPbouiCOM.DataTable SelectedValues;
                SelectedValues = cflevent.SelectedObjects;
                // A null SelectedObjects leaves the form unchanged.
                if (SelectedValues != null)
                {
                    if (cflevent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used, since a team has a single
                        // chargehand.
                        int chhEmpID = Convert.ToInt32(SelectedValues.GetValue("empID", 0));

                        var form = itemEvent.CurrentForm;

                        var result = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TeamType) as ITeam;
                        (result as UIUDOBean).LoadFromForm(form);
                        result.U_TeamChargehandId = chhEmpID;
                        (result as UIUDOBean).LoadToForm(form);

                        // Passing null replaces the conditions set in OnChooseFromListBefore, so
                        // the next opening is not limited by the old filter.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

                        // Any mode other than add is switched to update, so the new chargehand can
                        // be saved; add mode stays as it is.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    else if (cflevent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                        cflevent.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                        cflevent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                        cflevent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        var form = itemEvent.CurrentForm;
                        var result = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TeamType) as ITeam;
                        (result as UIUDOBean).LoadFromForm(form);

                        for (int i = 0; i < SelectedValues.Rows.Count; i++)
                        {
                            int empID = Convert.ToInt32(SelectedValues.GetValue("empID", i));

                            if (i == 0)
                            {
                                result.Members.SetCurrentLine(cflevent.Row - 1 + i);
                            }
                            else
                            {
                                result.Members.Add();
                            }

                            // Each member line is stamped with the header team code.
                            result.Members.U_TeamCode = result.U_TeamCode;
                            result.Members.U_EmpId = empID;
                        }

                        (result as UIUDOBean).LoadToForm(form);

                        // As with the chargehand, any mode other than add becomes update so the
                        // changed members can be saved.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception)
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
                    // On a status change, the three chargehand name sources are emptied. Any
                    // failure, such as a missing source, is ignored.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;

                }
                catch (Exception) { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events are handled only for forms of type DORBEFEN_Team.
                bool BubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_Team";
                return BubbleEvent;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the filter for the chargehand list. If the name box has text and the last name of
        /// the given employee ID can be read, the list offers only employees with that last name.
        /// Otherwise it offers every employee whose last name is not null. For example, an empty
        /// box always gives the not-null condition, whatever the ID.
        /// </summary>
        private SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            var conds = new SAPbouiCOM.Conditions();

            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
            {
                var empLastName = GetEmployeeLastName(employeeId);
                // An empty last name, including the empty string returned when the lookup fails,
                // falls through to the not-null filter.
                if (!string.IsNullOrEmpty(empLastName))
                {
                    var cond = conds.Add();
                    cond.BracketOpenNum = 1;
                    cond.Alias = "lastName";
                    cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    cond.CondVal = empLastName;
                    cond.BracketCloseNum = 1;
                    return conds;
                }
            }

            var notNullCond = conds.Add();
            notNullCond.BracketOpenNum = 1;
            notNullCond.Alias = "lastName";
            notNullCond.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
            notNullCond.BracketCloseNum = 1;
            return conds;
        }

        /// <summary>
        /// Returns an empty string if the lookup throws, such as for an unknown ID or a missing
        /// key.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                var empData = EmployeeTools.GetEmployeeData("", employeeId);
                return empData["firstName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same as the first-name lookup but reads lastName. Its empty-string result on failure is
        /// what makes CreateConditionsForChargehandFullName fall back to the not-null condition.
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                var empData = EmployeeTools.GetEmployeeData("", employeeId);
                return empData["lastName"];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Passes an empty first argument straight to SchedulingTools. Unlike the employee lookups,
        /// it has no catch, so failures reach the caller.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the process working directory. If the path or
                // file is bad, the exception is rethrown and escapes the constructor.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
