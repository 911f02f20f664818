/*
 * Handles SAP Business One UI events for the form type "DORBEFEN_Team", which edits a team with a
 * chargehand and a matrix of members. Each handler that changes data creates an ITeam document
 * through the factory, fills it from the form with LoadFromForm, edits it, and writes it back with
 * LoadToForm, so the form holds the state between events. The chargehand and members are picked
 * through choose-from-lists: before-events set filter conditions or choose between single and
 * multi lists, and after-events copy the chosen employee ids into the document. Resizing uses a
 * layout read from the form XML together with a restore helper that can skip resize handling.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.UI.UserFields;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Utils;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the items whose changes make OnValidateAfter round-trip the document, and builds
        /// the resize layout and restore helper used by OnFormResizeAfter.
        /// </summary>
        public TeamEventHandler()
            : base()
        {
            itemsToValidate = new System.Collections.Generic.List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");

            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A link press on either name column is passed on as a linked click on the same
                // row's empIdCol cell, so the link opens the employee by id and not by name.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                    (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                try
                {
                    // "Load" acts as a counter of matrix loads to skip: while it is positive the
                    // load is cancelled and the counter is lowered. For example, "2" cancels two
                    // loads and the third goes through. If the source is missing or its value is
                    // not a number, the error is swallowed and the load goes ahead.
                    int Load = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0)
                    {
                        base.SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
                catch (Exception ex)
                {
                }
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The document is loaded first so that the chargehand id in use is the one
                    // currently on the form, and the list is then filtered from it.
                    ITeam bo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TEAM_CODE_ID) as ITeam;
                    (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                    frm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(frm, bo.U_TeamChargehandId));
                }
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    ITeam bo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TEAM_CODE_ID) as ITeam;
                    (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                    Matrix mxm = frm.Items.Item("teamMemMtx").Specific as Matrix;
                    Column col1 = mxm.Columns.Item("fstNamCol");
                    Column col2 = mxm.Columns.Item("lstNamCol");
                    // The row that equals the member count gets the multi-select lists, and every
                    // other row gets the single-select ones. For example, with 3 members, row 3
                    // uses the multi lists and rows 1 and 2 use the single lists.
                    if (itemEvent.Row == bo.Members.Count)
                    {
                        col1.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        col2.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        col1.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        col2.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }
                    // The aliases are set on both paths, so typing in either column searches by
                    // first or last name whichever list is attached.
                    col1.ChooseFromListAlias = "firstName";
                    col2.ChooseFromListAlias = "lastName";



                }
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value in one of the items listed in the constructor triggers the
                // reload.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form frm = itemEvent.CurrentForm;
                    ITeam bo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TEAM_CODE_ID) as ITeam;
                    (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                    // Clearing the chargehand name also resets the stored id to 0. Without this,
                    // the write-back would keep the id of the previous chargehand.
                    if (itemEvent.ItemUID == "chhFulBox" && String.IsNullOrEmpty((frm.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        bo.U_TeamChargehandId = 0;
                    }
                    (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
                }
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper has this flag set, the whole handler is skipped,
                // including the helper's own resize step.
                if (formRestoreAdjHelper.DisableEventAfterResize) return;
                Form frm = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);

                // The layout is applied only to a visible form.
                if (frm.Visible)
                    formresizer.Resize(ref frm);
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                IChooseFromListEvent cfle = itemEvent.CFL_Event;

                DataTable dt = cfle.SelectedObjects;

                // When no objects are selected, the table is null and nothing is changed.
                if (dt != null)
                {
                    if (cfle.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used, since a team has a single
                        // chargehand.
                        int empId = Convert.ToInt32(dt.GetValue("empID", 0));
                        Form frm = itemEvent.CurrentForm;
                        ITeam bo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TEAM_CODE_ID) as ITeam;
                        (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                        bo.U_TeamChargehandId = empId;
                        (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
                        frm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // Changing a loaded record moves the form to update mode so the change can
                        // be saved, while a form in add mode stays in add mode.
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (cfle.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cfle.ChooseFromListUID == "CFL_MEM_LASTNAME" || cfle.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cfle.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form frm = itemEvent.CurrentForm;
                        ITeam bo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TEAM_CODE_ID) as ITeam;
                        (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            int empId = Convert.ToInt32(dt.GetValue("empID", i));

                            if (i == 0)
                            {
                                bo.Members.SetCurrentLine(cfle.Row - 1 + i);
                            }
                            else
                            {
                                bo.Members.Add();
                            }
                            // Each member line written here takes the team code from the header.
                            bo.Members.U_TeamCode = bo.U_TeamCode;
                            bo.Members.U_EmpId = empId;
                        }
                        (bo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                }
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }

        /// <summary>
        /// Clears the three chargehand name sources whenever the form status changes. If any of
        /// them is missing, the error is ignored and the ones not yet cleared keep their values.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form frm = menuEvent.CurrentForm;
                try
                {
                    frm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                    frm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                    frm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                }
                catch { }
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }


        /// <summary>
        /// Accepts only events whose form type is the team form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {


                return (itemEvent.FormTypeEx == "DORBEFEN_Team");

            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Builds the filter for the chargehand list. If the name box has text and a last name is
        /// found for the current id, the list is limited to employees with that last name, so
        /// others with the same last name also appear. Otherwise, including when the lookup fails
        /// and returns "", the list shows every employee whose last name is not null.
        /// </summary>
        SAPbouiCOM.Conditions CreateConditionsForChargehandFullName(SAPbouiCOM.Form form, int employeeId)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions() as SAPbouiCOM.Conditions;
            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
            {
                string empName = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(empName))
                {
                    {
                        SAPbouiCOM.Condition condition = conditions.Add();
                        condition.BracketOpenNum = 1;
                        condition.Alias = "lastName";
                        condition.Operation = BoConditionOperation.co_EQUAL;
                        condition.CondVal = empName;
                        condition.BracketCloseNum = 1;
                    }
                    return conditions;
                }

            }
            {
                var condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "lastName";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
                condition.BracketCloseNum = 1;
            }
            return conditions;
        }
        /// <summary>
        /// Returns "" if the lookup throws, for example when no data exists for the id.
        /// </summary>
        string GetEmployeeFirstName(int employeeId)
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
        /// Returns "" on any lookup failure, which makes CreateConditionsForChargehandFullName fall
        /// back to the not-null filter.
        /// </summary>
        string GetEmployeeLastName(int employeeId)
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
        /// Passes the code straight to the scheduling lookup with an empty first argument.
        /// </summary>
        string GetShiftCode(string shiftCode)
        {
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the process's current directory, so it
                // depends on the directory the add-on is started from.
                formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            #region Exception
            catch (Exception ex)
            {
                //	Pass to Global Handler 
                throw;
            }
            #endregion

        }
    }
}
