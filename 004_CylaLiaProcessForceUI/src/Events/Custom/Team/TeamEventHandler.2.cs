/*
 * Handles SAP Business One UI events for DORBEFEN_Team forms and keeps the chargehand fields and
 * the member matrix in step with a Team document object. Most handlers follow one pattern: create
 * an empty Team through UdoFactoryClass, fill it from the form with LoadFromForm, change it, then
 * write it back with LoadToForm, so the form holds the data between events. Choose-from-list
 * handling is split in two: the Before handlers set filters or pick which list a matrix column
 * opens, and the After handlers copy the chosen employee ids into the document. Resize events go
 * through formRestoreAdjHelper and formresizer, both built in the constructor.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// OnValidateAfter acts only on the items listed here: the team code box, the chargehand
        /// full name box and the member matrix. The resize layout is read from the form XML before
        /// the restore helper is created.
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

        #region Link Pressed

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // A linked click on either name column is passed to the employee id cell in the
                // same row, so the linked-object action of the empIdCol column runs instead.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    Matrix mtx = itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix;
                    (mtx.Columns.Item("empIdCol").Cells.Item(itemEvent.Row) as Cell).Click(BoCellClickType.ct_Linked);

                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        #endregion

        #region Matrix Load
        /// <summary>
        /// The "Load" user data source works as a countdown. While it is above zero, each matrix
        /// load is cancelled and the count drops by one. For example, a value of 2 cancels the next
        /// two loads and lets the third through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                int pNextPageNumber;
                // If the data source is missing or its value is not a number, the inner catch
                // swallows the error and the load goes ahead.
                try
                {

                    pNextPageNumber = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (pNextPageNumber > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (pNextPageNumber - 1).ToString();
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

        #endregion

        #region

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                // Before the chargehand list opens, its conditions are rebuilt from the chargehand
                // id currently on the form, so the list narrows to that employee's last name.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    oForm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(oForm, team.U_TeamChargehandId));
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        #endregion

        #region PickerClickedBefore

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;


                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    var mtx = oForm.Items.Item("teamMemMtx").Specific as Matrix;

                    Column fstNamCol = mtx.Columns.Item("fstNamCol");
                    Column lstNamCol = mtx.Columns.Item("lstNamCol");

                    // The row whose number equals team.Members.Count opens the lists whose ids end
                    // in _MULTI, and every other row opens the plain lists. For example, with
                    // three members loaded from the form, clicking the picker on row 3 uses the
                    // _MULTI lists. OnChooseFromListAfter adds a new member line for each
                    // selection after the first.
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

                    // The alias names the field of the chosen record that is copied into the cell.
                    fstNamCol.ChooseFromListAlias = "firstName";
                    lstNamCol.ChooseFromListAlias = "lastName";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region KeyDownAfter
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
        #endregion

        #region Validate
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events for items not in itemsToValidate, or that left the value unchanged, skip
                // the round trip through the Team document.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var oForm = itemEvent.CurrentForm;
                    var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    // When the chargehand full name box is cleared, the id is set to 0 before
                    // writing back, so the id and the empty name agree. An id of 0 also leads the
                    // chargehand filter to its not-null fallback.
                    if (itemEvent.ItemUID == "chhFulBox" &&
                        string.IsNullOrEmpty((oForm.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }
                    (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        #endregion

        #region FormLoadAfter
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
        #endregion

        #region FormResizeAfter

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper asks for it, resize handling is skipped entirely.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }

                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // The restore helper runs first. The layout resize then runs only on a visible
                // form.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region Choose from list

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

                SAPbouiCOM.DataTable oDataTable = oCFLEvento.SelectedObjects;
                if (oDataTable != null)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used for the chargehand, even if several
                        // were chosen.
                        var empId = Convert.ToInt32(oDataTable.GetValue("empID", 0));
                        var oForm = itemEvent.CurrentForm;
                        var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                        (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        team.U_TeamChargehandId = empId;
                        (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        // The filter set in OnChooseFromListBefore is cleared here, so it is
                        // rebuilt fresh the next time the list opens.
                        oForm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // Any mode other than add is switched to update, so the changed chargehand
                        // is treated as a pending edit.
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                            oCFLEvento.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                            oCFLEvento.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                            oCFLEvento.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI"
                        )
                    {
                        var oForm = itemEvent.CurrentForm;
                        var team = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Team) as CylaLia.ProcessForce.API.Documents.Team.ITeam;
                        (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);

                        for (int i = 0; i < oDataTable.Rows.Count; i++)
                        {
                            var empId = Convert.ToInt32(oDataTable.GetValue("empID", i));
                            if (i == 0)
                            {
                                // update existing row
                                team.Members.SetCurrentLine(oCFLEvento.Row - 1 + i);
                            }
                            else
                            {
                                // add new row
                                team.Members.Add();
                            }

                            team.Members.U_TeamCode = team.U_TeamCode;
                            team.Members.U_EmpId = empId;
                        }
                        (team as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                        // As for the chargehand, a form not in add mode moves to update mode after
                        // the member lines change.
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                throw;
            }

        }
        #endregion



        #region FormStatusChanged

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = menuEvent.CurrentForm;

                // The three chargehand name data sources are blanked whenever the form status
                // changes. If any of them is missing, the error is swallowed and the rest of the
                // status change goes on.
                try
                {
                    oForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    oForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    oForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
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

        #endregion

        #region HandleEvent

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The handler reacts only to forms of type DORBEFEN_Team.
                bool result = itemEvent.FormTypeEx == "DORBEFEN_Team";
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region Private Methods


        /// <summary>
        /// Builds the chargehand list filter. If the full name box has text and a last name is
        /// found for employeeId, the list is limited to employees with that exact last name.
        /// Otherwise it falls back to any employee whose last name is not null. For example, an
        /// empty box or an id with no data gives the not-null condition.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            // The Conditions collection is a COM object created directly from its class id, not
            // obtained through the form.
            Conditions oConditions = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                var lastName = GetEmployeeLastName(employeeId);
                if (!string.IsNullOrEmpty(lastName))
                {
                    SAPbouiCOM.Condition oCondition = oConditions.Add();
                    oCondition.BracketOpenNum = 1;
                    oCondition.Alias = "lastName";
                    oCondition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    oCondition.CondVal = lastName;
                    oCondition.BracketCloseNum = 1;
                    return oConditions;
                }
            }
            SAPbouiCOM.Condition oCondition1 = oConditions.Add();
            oCondition1.BracketOpenNum = 1;
            oCondition1.Alias = "lastName";
            oCondition1.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
            oCondition1.BracketCloseNum = 1;
            return oConditions;
        }

        /// <summary>
        /// Any exception during the lookup, including a missing "firstName" key, gives an empty
        /// string instead of failing.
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
        /// Returns an empty string on any lookup failure. An empty result makes
        /// CreateConditionsForChargehandFullName use its not-null fallback.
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

        /// <summary>
        /// Passes the code straight to SchedulingTools with an empty string as the first argument.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }


        public void InitializeFormResizeInfo()
        {

            try
            {
                // The layout path is built from the process's current working directory, so the
                // same relative path resolves elsewhere if that directory changes. The constructor
                // calls this method before the restore helper is created.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
           
            }
            catch (Exception ex)
            {

                throw;
            }

        }
        #endregion
    }
}
