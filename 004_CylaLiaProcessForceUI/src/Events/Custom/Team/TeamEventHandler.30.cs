/*
 * Handles the team form's UI events: choosing a chargehand and team members from
 * choose-from-lists, resetting the chargehand id when its text is cleared, cancelling a counted
 * number of matrix load events, and resizing the form. Most handlers share one pattern. They
 * create an empty team document through the factory, fill it from the form with LoadFromForm,
 * change fields, then write it back with LoadToForm. The form's data sources therefore carry all
 * state between events. The before-handlers prepare choose-from-list filters and list UIDs, which
 * the after-handler then relies on to decide how to apply the selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CylaLia.ProcessForce.API.Tools;
using System.Windows.Forms;

using CylaLia.Core.ProcessForceErrors;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Extensions;
using DataTable = SAPbouiCOM.DataTable;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Core;
using System.Linq;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Handles item and menu events of the team form.
    /// </summary>
    /// 
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers the items whose validate events OnValidateAfter reacts to, and builds the
        /// resizer and restore helper, because OnFormResizeAfter uses both on every resize.
        /// </summary>
        public TeamEventHandler()
            : base()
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
                // A linked click on either name column is redirected to a linked click on the same
                // row's employee id cell, so the name link opens the employee just as the id link
                // does.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked, 0);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // WORKAROUND FOR BUG IN SAP B1:
                // Because of some bug in SAP B1, when there are many entries display incorrectly the last matrix row

                try
                {
                    // The "Load" user data source works as a countdown. While it is above zero,
                    // each matrix load is cancelled and the value drops by one; for example, "2"
                    // cancels the next two loads and later loads run normally. A missing or
                    // non-numeric source throws, the exception is swallowed, and the load
                    // proceeds.
                    var countOfPerformedMatrixLoadEvent = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (countOfPerformedMatrixLoadEvent > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (countOfPerformedMatrixLoadEvent - 1).ToString();
                    }
                }
                catch (Exception ex)
                { }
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

                // The form is read into a team document before the chargehand list opens, so the
                // current chargehand id can narrow the list.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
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
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    // The list UIDs are switched on the columns before the picker opens, so
                    // OnChooseFromListAfter receives either a single or a multi list UID. When the
                    // row number equals Members.Count, the multi lists are used. For example, with
                    // 3 members, row 3 gets the multi lists and rows 1 and 2 get the single ones.
                    SAPbouiCOM.Matrix teamMemMtx = form.Items.Item("teamMemMtx").Specific;
                    SAPbouiCOM.Column fstNamColumn = teamMemMtx.Columns.Item("fstNamCol");
                    SAPbouiCOM.Column lstNamColumn = teamMemMtx.Columns.Item("lstNamCol");

                    //Við viljum geta látið multi-picker popup koma upp eingöngu þegar bætt er við nýrri línu
                    //Ef við erum að epla gogn þá ræsum við upp single pickerinn
                    if (itemEvent.Row == team.Members.Count)
                    {
                        fstNamColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        lstNamColumn.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        fstNamColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        lstNamColumn.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }
                    // The aliases are set in both branches so every list fills the cells by the
                    // employee's first or last name.
                    fstNamColumn.ChooseFromListAlias = "firstName";
                    lstNamColumn.ChooseFromListAlias = "lastName";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This handler has no body; it only rethrows.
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
                // Nothing happens unless a registered item actually changed; only then is the
                // document loaded and written back.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    ITeam team = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    switch (itemEvent.ItemUID)
                    {
                        case "chhFulBox":
                            SAPbouiCOM.EditText chhFulEditText = form.Items.Item("chhFulBox").Specific;
                            // Clearing the chargehand text resets the id to 0, so no earlier
                            // employee stays linked. A non-empty value leaves the id as
                            // OnChooseFromListAfter set it. The other registered items match no
                            // case but still pass through LoadToForm unchanged.
                            if (String.IsNullOrEmpty(chhFulEditText.Value))
                            {
                                team.U_TeamChargehandId = 0;
                            }
                            break;

                    }
                    (team as UIUDOBean).LoadToForm(form);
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
                // While the helper's flag is set, the event is ignored entirely. Otherwise the
                // helper processes the resize first, and the item layout is resized only on a
                // visible form.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }

                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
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
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable dataTable = oCFLEvento.SelectedObjects;
                if (dataTable != null)
                {
                    if (!string.IsNullOrEmpty(oCFLEvento.ChooseFromListUID) && oCFLEvento.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is read, since a team has one chargehand id.
                        int employeeId = System.Convert.ToInt32(dataTable.GetValue("empID", 0));
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        ITeam team = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);
                        team.U_TeamChargehandId = employeeId;
                        (team as UIUDOBean).LoadToForm(form);
                        // The filter set in OnChooseFromListBefore is removed once a chargehand
                        // has been picked.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // Switching to update mode marks an existing team as changed so it can be
                        // saved; add mode is kept as it is.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (!string.IsNullOrEmpty(oCFLEvento.ChooseFromListUID) &&
                    (oCFLEvento.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || oCFLEvento.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                     oCFLEvento.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || oCFLEvento.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI"
                    ))
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        ITeam team = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);
                        // The first selected employee overwrites the line the event came from; Row
                        // is 1-based and SetCurrentLine takes the 0-based index Row - 1. Each
                        // further employee is appended as a new line. For example, picking 3
                        // employees on row 3 overwrites index 2 and adds two lines. Every line
                        // gets the team's code.
                        for (int CflA = 0; CflA <= dataTable.Rows.Count - 1; CflA++)
                        {
                            int employeeId = System.Convert.ToInt32(dataTable.GetValue("empID", CflA));
                            if (CflA == 0)
                            {
                                team.Members.SetCurrentLine(oCFLEvento.Row - 1 + CflA);
                            }
                            else
                            {
                                team.Members.Add();
                            }

                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = employeeId;
                        }
                        (team as UIUDOBean).LoadToForm(form);
                        // As with the chargehand, an edited existing team is put into update mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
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
                    // On a status change the three chargehand name data sources are emptied. A
                    // missing source throws and is ignored, which leaves the remaining sources
                    // uncleared.
                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch (Exception ex)
                { }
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
                // Item events are handled only for the team form type.
                return itemEvent.FormTypeEx == "DORBEFEN_Team";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a single bracketed condition. If the chargehand text is non-empty and the last
        /// name for employeeId can be looked up, the list is limited to employees with exactly that
        /// last name. Otherwise, including when the id is 0 or the lookup fails, every employee
        /// with a non-null last name is listed.
        /// </summary>
        private SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            SAPbouiCOM.Conditions conds = new SAPbouiCOM.Conditions();
            SAPbouiCOM.Condition cond;

            SAPbouiCOM.EditText chhFulEditText = form.Items.Item("chhFulBox").Specific;
            if(!String.IsNullOrEmpty(chhFulEditText.Value))
            {
                string chargehandLastName = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(chargehandLastName))
                {
                    cond = conds.Add();
                    cond.BracketOpenNum = 1;

                    cond.Alias = "lastName";
                    cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    cond.CondVal = chargehandLastName;

                    cond.BracketCloseNum = 1;

                    return conds;
                }
            }

            cond = conds.Add();
            cond.BracketOpenNum = 1;

            cond.Alias = "lastName";
            cond.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;

            cond.BracketCloseNum = 1;

            return conds;
        }


        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                // Any exception from the lookup or the key access yields an empty string instead
                // of propagating.
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["firstName"];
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
                // An empty result here makes CreateConditionsForChargehandFullName fall back to
                // its not-null condition.
                return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetShiftCode(string shiftCode)
        {

            // Passes the given shift code, with an empty first argument, to the scheduling lookup
            // and returns its table code.
            return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
        }

        #region IResizeAble Members

        /// <summary>
        /// Init form resizas info
        /// </summary>
        /// 
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML path is built from the process's current directory, so resizing
                // depends on the working directory the application runs in.
                formresizer = new FormResizeInfo(
             System.Environment.CurrentDirectory + @"\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion IResizeAble Members
    }
}
