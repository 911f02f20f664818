/*
 * Handles UI events for the form of type DORBEFEN_Team, which edits a team with a chargehand and a
 * matrix of member employees. Most handlers build a fresh ITeam document from the factory, call
 * LoadFromForm to copy the form's current values into it, change fields, and then call LoadToForm
 * to write the result back. The before-events prepare choose-from-list filters and column
 * bindings, and the matching after-events apply the selected employees. Form resizing goes through
 * formRestoreAdjHelper first and then through formresizer.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    using System;
    using System.Collections.Generic;


    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Tools;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Team;
    using CylaLia.ProcessForce.API.Tools;

    using ItemEvent = CylaLia.Core.UI.Events.PItemEvent;
    [EnableEvent("DORBEFEN_Team")]
    
    class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only changes to the three item IDs listed here start the document round-trip in
        /// OnValidateAfter. Resize info is loaded before the restore helper is created.
        /// </summary>
        public TeamEventHandler()
        {
            this.itemsToValidate = new List<string>();
            this.itemsToValidate.Add("teamCodBox");
            this.itemsToValidate.Add("chhFulBox");
            this.itemsToValidate.Add("teamMemMtx");
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref ItemEvent itemEvent)
        {
            // Pressing the link arrow on a name column fires the linked click of empIdCol in the
            // same row, so names open the same record as the employee ID.
            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                ((itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row)).Click(SAPbouiCOM.BoCellClickType.ct_Linked, 0);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref ItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            #region AddtionalItems
            int isEnabled;

            try {
                // The "Load" user data source works as a countdown: while it is above zero, each
                // matrix load is cancelled and the count drops by one. For example, "2" suppresses
                // the next two loads. A missing or non-numeric value throws, the exception is
                // swallowed, and the load goes ahead.
                isEnabled = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                if (isEnabled > 0) {
                    SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = (isEnabled - 1).ToString();
                    
                }
            }
            catch(Exception) { }
            #endregion
        }


        public override void OnChooseFromListBefore(string FormUID, ref ItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Before the chargehand list opens, its conditions are rebuilt from the chargehand
            // currently loaded. OnChooseFromListAfter clears them again after a selection.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
            {
                var udo = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTEM) as ITeam);
                (udo as UIUDOBean).LoadFromForm(form);
                form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(this.CreateConditionsForChargehandFullName(form, udo.U_TeamChargehandId));
            }
        }


        public override void OnPickerClickedBefore(string FormUID, ref ItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
            {
                var udo = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTEM) as ITeam);
                (udo as UIUDOBean).LoadFromForm(form);
                Matrix matrix = form.Items.Item("teamMemMtx").Specific as Matrix;

                var firstNameColumn = matrix.Columns.Item("fstNamCol");
                var lastNameColumn = matrix.Columns.Item("lstNamCol");
                // The row that equals the member count gets the multi-select lists, and every
                // other row gets the single-select lists. With 3 members, row 3 is multi-select
                // and rows 1–2 are single. The after-handler appends extra selections only from
                // the chosen row onward.
                if (itemEvent.Row == udo.Members.Count)
                {
                    firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                    lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                }
                else
                {
                    firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                    lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME";
                }
                firstNameColumn.ChooseFromListAlias = "firstName";
                lastNameColumn.ChooseFromListAlias = "lastName";
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref ItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref ItemEvent itemEvent)
        {
            // Document code may normalise values, so a changed, listed item makes the form
            // round-trip through the document.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;

                var udo = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTEM) as ITeam);
                (udo as UIUDOBean).LoadFromForm(form);
                if (itemEvent.ItemUID == "chhFulBox")
                {
                    var chhNameBox = (form.Items.Item("chhFulBox").Specific as EditText);
                    
                    // Clearing the chargehand name also resets the stored chargehand id to 0.
                    if (String.IsNullOrEmpty(chhNameBox.Value))
                    {
                        udo.U_TeamChargehandId = 0;
                    }
                }
                (udo as UIUDOBean).LoadToForm(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref ItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref ItemEvent itemEvent)
        {
            // The helper can block this handler after a resize that it triggered itself.
            if (this.formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var form = itemEvent.CurrentForm;
            this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // Layout is recalculated only for a visible form.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListAfter(string FormUID, ref ItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            var data = cflEvent.SelectedObjects;
            // A cancelled list returns no selected objects, so nothing changes.
            if (data != null)
            {
                if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    int empId = Convert.ToInt32(data.GetValue("empID", 0));
                    
                    var form = itemEvent.CurrentForm;
                    var udo = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTEM) as ITeam);
                    (udo as UIUDOBean).LoadFromForm(form);
                    udo.U_TeamChargehandId = empId;

                    (udo as UIUDOBean).LoadToForm(form);
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                    // Picking a value switches a form that is not in add mode to update mode, so
                    // the change can be saved.
                    if(form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME"
                    || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME"
                    || cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI"
                    || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                {
                    var form = itemEvent.CurrentForm;
                    var udo = (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTEM) as ITeam);
                    (udo as UIUDOBean).LoadFromForm(form);
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        Int32 empId = Convert.ToInt32(data.GetValue("empID", i));
                        if (i == 0)
                        {
                            // The first selected employee overwrites the member line of the
                            // clicked row; cflEvent.Row is 1-based, hence the minus one. Each
                            // further selection adds a new line. Choosing three employees from row
                            // 3 overwrites line index 2 and appends two lines.
                            udo.Members.SetCurrentLine(cflEvent.Row - 1 + i);
                        }
                        else
                        {
                            udo.Members.Add();
                        }
                        // Every line written here gets the header's team code as well as the
                        // employee id.
                        udo.Members.U_TeamCode = udo.U_TeamCode;
                        udo.Members.U_EmpId = empId;
                    }
                    (udo as UIUDOBean).LoadToForm(form);
                    if(form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }


        /// <summary>
        /// Clears the three chargehand name data sources when the form status changes. If any of
        /// them is missing, the exception is swallowed, and the ones before it stay cleared.
        /// </summary>
        public override void OnFormStatusChanged(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;
            try {
                form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;
            }
            catch(Exception) { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms whose FormTypeEx is exactly "DORBEFEN_Team".
            bool result = itemEvent.FormTypeEx == "DORBEFEN_Team";
            return result;
        }

        /// <summary>
        /// Returns exactly one condition. If the chargehand box has text and the last-name lookup
        /// is non-empty, the list is filtered to that last name. Otherwise it shows every row whose
        /// lastName is not null. For example, an empty box or a failed lookup for id 0 falls back
        /// to the not-null filter.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            Conditions cons = (SAPbouiCOM.Conditions)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

            if(!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                var lastName = this.GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(lastName))
                {
                    var cons2 = cons.Add();
                    cons2.BracketOpenNum = 1;
                    cons2.Alias = "lastName";
                    cons2.Operation = BoConditionOperation.co_EQUAL;
                    cons2.CondVal = lastName;
                    cons2.BracketCloseNum = 1;

                    return cons;
                }
            }

                
            var cons3 = cons.Add();
            cons3.BracketOpenNum = 1;
            cons3.Alias = "lastName";
            cons3.Operation = BoConditionOperation.co_NOT_NULL;
            cons3.BracketCloseNum = 1;

            return cons;
        }


        private String GetEmployeeFirstName(int employeeId)
        {
            // Any exception from the lookup, including a missing key, gives an empty string
            // instead of propagating.
            try { return EmployeeTools.GetEmployeeData(String.Empty, employeeId)["firstName"]; } catch { return String.Empty;}
        }

        private String GetEmployeeLastName(int employeeId)
        {
            // Any exception from the lookup, including a missing key, gives an empty string, which
            // CreateConditionsForChargehandFullName treats as "no filter by name".
            try { return EmployeeTools.GetEmployeeData(String.Empty, employeeId)["lastName"]; } catch { return String.Empty; }
        }



        private String GetShiftCode(String shiftCode)
        {
            // Passes the shift code through with an empty first argument and returns whatever the
            // scheduling lookup gives.
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }


        public void InitializeFormResizeInfo()
        {
            // The form XML path is relative to the process's current directory, so layout loading
            // depends on the directory the add-on was started from.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
        }
    }
}
