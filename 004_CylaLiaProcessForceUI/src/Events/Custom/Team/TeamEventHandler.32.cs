/*
 * Handles item and menu events for DORBEFEN_Team forms. Most handlers create a Team document
 * through UdoFactoryClass, fill it with LoadFromForm, change a field such as the chargehand id or
 * member employee ids, and write it back with LoadToForm. Choose-from-list events work in two
 * steps: before a list opens, its conditions or its UID and alias are set, and after a selection
 * the chosen empID values go into the document. A "Load" user data source counts matrix load
 * events that should be cancelled. Resizing is delegated to FormRestoreAdjustHelper and to a
 * FormResizeInfo built from the form's XML layout.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Handles item events for forms of type DORBEFEN_Team; HandleEvent repeats the same form-type
    /// check.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// UIDs of items whose changed value triggers the form-to-document round trip in
        /// OnValidateAfter.
        /// </summary>
        private List<string> itemsToValidate;
        /// <summary>
        /// Its DisableEventAfterResize flag makes OnFormResizeAfter return early.
        /// </summary>
        private FormRestoreAdjustHelper formRestoreAdjHelper;

        public TeamEventHandler()
        {
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // Loads the resize layout before the restore helper is created.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A link click in a name column is redirected to the empIdCol cell of the same row.
            // The original event is not cancelled.
            if (itemEvent.ColUID == "fstNamCol" ||
                itemEvent.ColUID == "lstNamCol")
            {
                var mtx = itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix;
                var empIdCell = mtx.Columns.Item("empIdCol").Cells.Item(itemEvent.Row);
                empIdCell.Click(BoCellClickType.ct_Linked);
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                // "Load" holds how many matrix load events to cancel. Each cancelled event lowers
                // it by one, so "2" cancels the next two loads. A missing data source or a
                // non-numeric value is swallowed and the load goes ahead.
                int count = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Before the chargehand list opens, its filter is rebuilt from the chargehand id
            // currently on the form.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                t.LoadFromForm(frm);

                frm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(frm, t.U_TeamChargehandId));
            }
        }
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "fstNamCol" ||
                itemEvent.ColUID == "lstNamCol")
            {
                var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                t.LoadFromForm(frm);
                var mtx = frm.Items.Item("teamMemMtx").Specific as Matrix;
                var cFName = mtx.Columns.Item("fstNamCol");
                var cLName = mtx.Columns.Item("lstNamCol");
                // When the row number equals Members.Count, the multi-select lists are used; other
                // rows use the single-select lists. With 3 members, row 3 gets the multi-select
                // lists.
                if (itemEvent.Row == t.Members.Count)
                {
                    cFName.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    cLName.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    cFName.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    cLName.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }
                // Aliases are set after the list UIDs are switched, so both columns search on the
                // employee name fields.
                cFName.ChooseFromListAlias = "firstName";
                cLName.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in one of the three listed items triggers the round trip.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                var frm = itemEvent.CurrentForm;
                var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                t.LoadFromForm(frm, true);
                if (itemEvent.ItemUID == "chhFulBox")
                {
                    var empNOBox = frm.Items.Item("chhFulBox").Specific as EditText;

                    // An emptied chargehand name box resets the id to 0, so LoadToForm does not
                    // restore the previous chargehand.
                    if (string.IsNullOrEmpty(empNOBox.Value))
                        t.U_TeamChargehandId = 0;

                }
                t.LoadToForm(frm);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            var frm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            // The layout is resized only while the form is visible.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            var dataTable = cflEvent.SelectedObjects;
            // SelectedObjects is null when nothing was chosen, and then nothing changes.
            if (dataTable == null)
                return;
            if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                // Only the first selected row is used, because a team has a single chargehand.
                var r = Convert.ToInt32(Convert.ToInt32(dataTable.GetValue("empID", 0)));

                var frm = itemEvent.CurrentForm;
                var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                t.LoadFromForm(frm, true);

                t.U_TeamChargehandId = r;

                t.LoadToForm(frm);
                // Removes the filter set in OnChooseFromListBefore.
                frm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                // Add and find mode are kept; any other mode is switched to update so the change
                // can be saved.
                if (frm.Mode != BoFormMode.fm_ADD_MODE && frm.Mode != BoFormMode.fm_FIND_MODE)
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;

                return;
            }
            if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME"
                || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME"
                || cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI"
                || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
            {
                var frm = itemEvent.CurrentForm;
                var t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                t.LoadFromForm(frm, true);
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var r = Convert.ToInt32(Convert.ToInt32(dataTable.GetValue("empID", i)));
                    if (i == 0)
                    {
                        t.Members.SetCurrentLine(cflEvent.Row - 1 + i);
                    }
                    else { t.Members.Add(); }
                    t.Members.U_TeamCode = t.U_TeamCode;
                    t.Members.U_EmpId = r;
                }
                t.LoadToForm(frm);
                // As for the chargehand, add and find modes are kept; any other mode switches to
                // update.
                if (frm.Mode != BoFormMode.fm_ADD_MODE && frm.Mode != BoFormMode.fm_FIND_MODE)
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;

            }
        }
        /// <summary>
        /// Clears the three chargehand name data sources whenever the form status changes. An
        /// exception, such as a data source that does not exist, is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var frm = menuEvent.CurrentForm;
            try
            {
                frm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                frm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                frm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
            }
            catch (Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Team";
        }
        /// <summary>
        /// Always returns exactly one condition on lastName. If the name box has text and a last
        /// name is found for employeeId, the list is limited to that last name. Otherwise,
        /// including when the lookup fails, it requires lastName to be not null.
        /// </summary>
        private SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            // Creates a Conditions collection through the client for SetConditions.
            var conds = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions) as SAPbouiCOM.Conditions;

            var etChargehandFullName = form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText;

            if (!String.IsNullOrEmpty(etChargehandFullName.Value))
            {
                var lastName = GetEmployeeLastName(employeeId);

                if (!String.IsNullOrEmpty(lastName))
                {
                    var condLastName = conds.Add();

                    condLastName.BracketOpenNum = 1;
                    condLastName.Alias = "lastName";
                    condLastName.Operation = BoConditionOperation.co_EQUAL;
                    condLastName.CondVal = lastName;
                    condLastName.BracketCloseNum = 1;

                    return conds;
                }
            }

            var condLastNotEmpty = conds.Add();
            condLastNotEmpty.BracketOpenNum = 1;
            condLastNotEmpty.Alias = "lastName";
            condLastNotEmpty.Operation = BoConditionOperation.co_NOT_NULL;
            condLastNotEmpty.BracketCloseNum = 1;

            return conds;
        }
        /// <summary>
        /// Returns an empty string if the lookup throws, for example when the key is not present.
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
        /// <summary>
        /// Returns an empty string on any exception. CreateConditionsForChargehandFullName then
        /// falls back to the not-null filter.
        /// </summary>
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
        private string GetShiftCode(string shiftCode)
        {
            // Passes an empty string as the first argument to the lookup.
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is the process's current working directory plus a fixed relative
            // path to the Team form XML.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
