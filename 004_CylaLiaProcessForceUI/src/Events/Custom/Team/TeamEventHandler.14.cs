/*
 * Keeps the team form and a team document in step. Most handlers create an empty team document,
 * fill it from the form, change it and write it back to the form. Chargehand and member lookups go
 * through choose-from-lists: filter conditions are set just before the chargehand list opens, and
 * the list used for the name columns is chosen when their picker is clicked. The selections are
 * then written into the document after the list closes. Resizing goes through a restore helper and
 * a resizer built from a form layout file in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.UI.Toolbar.Buttons;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Menu.Buttons;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Interfaces;
using CylaLia.ProcessForce.UI.Events.Logging.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_Team; HandleEvent applies the same form type check to each
    /// item event.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    [LoggingHandleEvents]
    class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only changes to the items listed in itemsToValidate cause OnValidateAfter to resync the
        /// document. The resize info and the restore helper must exist before the first resize
        /// event arrives.
        /// </summary>
        public TeamEventHandler()
        {
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// A link click on either name column is forwarded as a linked click on the employee id
        /// cell in the same row, so the link opens by employee id rather than by name.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source counts how many matrix loads to cancel. Each
                // positive value cancels one load and stores one less. For example, 2 cancels this
                // load and stores 1, the next load is cancelled and stores 0, and later loads
                // pass. A missing data source or a non-numeric value throws, which is swallowed,
                // so the load goes ahead.
                int preValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (preValue > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (preValue - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // The document is filled from the form only to read the current chargehand id,
                // which is then used to build the list's filter.
                var tDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
                (tDoc as API.Core.UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, tDoc.U_TeamChargehandId));
            }
        }
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                var tDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
                (tDoc as API.Core.UIUDOBean).LoadFromForm(form);
                var matrix = form.Items.Item("teamMemMtx").Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column fstCol = matrix.Columns.Item("fstNamCol");
                SAPbouiCOM.Column lstCol = matrix.Columns.Item("lstNamCol");
                // When the clicked row number equals the member count, the multi-select lists are
                // used, so several employees can be picked and appended after that row. Any other
                // row gets the single-select lists, which replace just that row.
                if (itemEvent.Row == tDoc.Members.Count)
                {
                    fstCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    lstCol.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    fstCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    lstCol.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }
                // The aliases are set on every picker click so that text typed in the columns
                // matches the first and last name fields of whichever list was chosen.
                fstCol.ChooseFromListAlias = "firstName";
                lstCol.ChooseFromListAlias = "lastName";

            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                var tDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
                (tDoc as API.Core.UIUDOBean).LoadFromForm(form);
                // An emptied chargehand name box clears the stored chargehand id to 0 before the
                // document is written back. Otherwise the old id would remain.
                if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty(((form.Items.Item("chhFulBox").Specific) as SAPbouiCOM.EditText).Value))
                {
                    tDoc.U_TeamChargehandId = 0;
                }
                (tDoc as API.Core.UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper sets DisableEventAfterResize, resize events are ignored completely.
            // A hidden form is passed to the helper but is not re-laid out.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable oDataTable = cflEvent.SelectedObjects;


            if (oDataTable != null && cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // Only the first selected row is used, since a team has one chargehand.
                int empId = Convert.ToInt32(oDataTable.GetValue("empID", 0));
                var form = itemEvent.CurrentForm;
                var tDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
                (tDoc as API.Core.UIUDOBean).LoadFromForm(form);
                tDoc.U_TeamChargehandId = empId;
                (tDoc as API.Core.UIUDOBean).LoadToForm(form);
                // Removes the filter after the pick, so the list opens unfiltered until
                // OnChooseFromListBefore sets new conditions.
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                // Switches the form to update mode, except in add mode, so the changed chargehand
                // is saved.
                if (form.Mode != BoFormMode.fm_ADD_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            if (oDataTable != null &&
                    (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME"
                        || cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI"))
            {

                Form form = itemEvent.CurrentForm;
                var tDoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as API.Documents.Team.ITeam;
                (tDoc as API.Core.UIUDOBean).LoadFromForm(form);
                for (int i = 0; i < oDataTable.Rows.Count; i++)
                {
                    Int32 empId = Convert.ToInt32(oDataTable.GetValue("empID", i));

                    if (i == 0)
                    {
                        tDoc.Members.SetCurrentLine(cflEvent.Row - 1 + i);
                    }
                    else
                    {
                        tDoc.Members.Add();
                    }
                    // Each touched member line copies the header team code, so added lines belong
                    // to this team.
                    tDoc.Members.U_TeamCode = tDoc.U_TeamCode;
                    tDoc.Members.U_EmpId = empId;
                }
                (tDoc as API.Core.UIUDOBean).LoadToForm(form);
                if (form.Mode != BoFormMode.fm_ADD_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            try
            {
                // Clears the three chargehand name data sources on a form status change. If any
                // source is missing, the exception is ignored and the remaining sources are left
                // as they were.
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception)
            { }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Item events from any other form type are not handled.
            return itemEvent.FormTypeEx == "DORBEFEN_Team";
        }

        #region Last/First Name Filters
        /// <summary>
        /// Builds one bracketed condition. If the chargehand box has text and the employee's last
        /// name is found, the list is limited to that exact last name. If the box is empty or no
        /// last name is found, the list shows all rows with a non-null last name.
        /// </summary>
        private SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            SAPbouiCOM.Conditions _conditions = new SAPbouiCOM.Conditions();
            if (!string.IsNullOrEmpty(((form.Items.Item("chhFulBox").Specific) as SAPbouiCOM.EditText).Value))
            {
                var lastName = GetEmployeeLastName(employeeId);

                if (!string.IsNullOrEmpty(lastName))
                {
                    SAPbouiCOM.Condition condition4 = _conditions.Add();
                    condition4.BracketOpenNum = 1;
                    condition4.Alias = "lastName";
                    condition4.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition4.CondVal = lastName;
                    condition4.BracketCloseNum = 1;
                    return _conditions;
                }
            }
            SAPbouiCOM.Condition condition2 = _conditions.Add();
            condition2.BracketOpenNum = 1;
            condition2.Alias = "lastName";
            condition2.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
            condition2.BracketCloseNum = 1;
            return _conditions;
        }
        #endregion
        /// <summary>
        /// Any failure in the lookup, including a missing "firstName" key, gives an empty string
        /// instead of an exception.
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
        /// Returns an empty string on failure. CreateConditionsForChargehandFullName then uses its
        /// non-null fallback filter.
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
        /// <summary>
        /// Hands the shift code to SchedulingTools and returns that tool's table code unchanged.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {

            return CylaLia.ProcessForce.API.Tools.SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);

        }
        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so it resolves
            // only when the add-on runs from its install folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
