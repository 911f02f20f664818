/*
 * Handles SAP Business One item and menu events for forms of type "DORBEFEN_Team", where a team
 * has a chargehand and a matrix of member employees. Several handlers share one pattern: create an
 * ITeam document through the factory, fill it from the form with LoadFromForm, change fields, then
 * write it back with LoadToForm so the form shows the document's state. Choose-from-list work is
 * split in two steps: the Before handlers filter the chargehand list or pick single or
 * multi-select member lists, and the After handler writes the chosen employee ids and moves the
 * form into update mode. Resizing depends on formresizer and formRestoreAdjHelper, which the
 * constructor sets up.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Team")]
    internal class TeamEventHandler : ApplicationItemEvent
    {
        public TeamEventHandler() : base()
        {
            // Only changes to these three items make OnValidateAfter rebuild the document and
            // reload the form; changes to any other item are skipped there.
            this.itemsToValidate = new List<string>();
            this.itemsToValidate.Add("teamCodBox");
            this.itemsToValidate.Add("chhFulBox");
            this.itemsToValidate.Add("teamMemMtx");

            // formresizer has to exist before OnFormResizeAfter calls Resize on it.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Link arrows on either name column act on the employee id column of the same row,
                // so the linked record opened is that row's employee.
                if (itemEvent.ColUID == "fstNamCol" ||
                    itemEvent.ColUID == "lstNamCol")
                {
                    Matrix mtxMembers = (Matrix)itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific;
                    Column colEmployeeId = mtxMembers.Columns.Item("empIdCol");
                    colEmployeeId.Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked, 0);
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
                Form form = itemEvent.CurrentForm;
                try
                {
                    // "Load" is a countdown held as text: while it is above zero, each matrix load
                    // is cancelled and the count drops by one. For example, "2" suppresses the
                    // next two loads and leaves "0". A missing source or a value that won't
                    // convert lands in the inner catch, so the load goes on.
                    int numberToLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (numberToLoad > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (numberToLoad - 1).ToString();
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
                Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // A fresh document filled from the form supplies the chargehand id currently
                    // on screen.
                    ITeam dataBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (dataBean as UIUDOBean).LoadFromForm(form);

                    // Conditions are set just before the list opens; OnChooseFromListAfter resets
                    // them to null after a selection.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME")
                        .SetConditions(CreateConditionsForChargehandFullName(form, dataBean.U_TeamChargehandId));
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
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "fstNamCol" ||
                    itemEvent.ColUID == "lstNamCol")
                {
                    ITeam dataBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (dataBean as UIUDOBean).LoadFromForm(form);

                    Matrix mtxMembers = (Matrix)form.Items.Item("teamMemMtx").Specific;
                    Column colFirstName = mtxMembers.Columns.Item("fstNamCol");
                    Column colLastName = mtxMembers.Columns.Item("lstNamCol");

                    // With 3 members, the picker on row 3 switches both name columns to the
                    // multi-select lists, and rows 1 and 2 get the single lists.
                    // OnChooseFromListAfter then appends extra picks only when they come from the
                    // last row.
                    if (itemEvent.Row == dataBean.Members.Count)
                    {
                        colFirstName.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        colLastName.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
                    }
                    else
                    {
                        colFirstName.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        colLastName.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }

                    // Set in both branches, so the value copied into the cell is the firstName or
                    // lastName field of the pick.
                    colFirstName.ChooseFromListAlias = "firstName";
                    colLastName.ChooseFromListAlias = "lastName";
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
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam dataBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                    (dataBean as UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ItemUID == "chhFulBox")
                    {
                        EditText edtChargehand = (EditText)form.Items.Item("chhFulBox").Specific;
                        // An emptied chargehand box resets the id to 0, so the stored id doesn't
                        // outlast the visible name; LoadToForm then pushes that back to the form.
                        if (String.IsNullOrEmpty(edtChargehand.Value))
                        {
                            dataBean.U_TeamChargehandId = 0;
                        }
                    }

                    (dataBean as UIUDOBean).LoadToForm(form);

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
                // While the helper raises this flag, resize handling stops here.
                if (formRestoreAdjHelper.DisableEventAfterResize) return;

                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // Layout is only recomputed for a visible form.
                if (form.Visible == true) formresizer.Resize(ref form);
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
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                DataTable oDataTable = oCFLEvento.SelectedObjects;
                // With no selection table nothing is changed.
                if (oDataTable != null)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used for the chargehand.
                        int chargehandId = Convert.ToInt32(oDataTable.GetValue("empID", 0));
                        Form form = itemEvent.CurrentForm;
                        ITeam dataBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        (dataBean as UIUDOBean).LoadFromForm(form);
                        dataBean.U_TeamChargehandId = chargehandId;

                        (dataBean as UIUDOBean).LoadToForm(form);
                        
                        // Clearing the filter keeps the next opening of the list unfiltered until
                        // OnChooseFromListBefore builds new conditions.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME")
                            .SetConditions(null);
                        // A form in add mode stays in add mode; any other mode becomes update mode
                        // so the change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (oCFLEvento.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                        oCFLEvento.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                        oCFLEvento.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                        oCFLEvento.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form form = itemEvent.CurrentForm;
                        ITeam dataBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Team) as ITeam;
                        (dataBean as UIUDOBean).LoadFromForm(form);

                        // The first pick overwrites the member line the picker was on (Row is
                        // 1-based, hence Row - 1). Each later pick goes onto a line added to
                        // Members. For example, picking three employees from row 4 writes line
                        // index 3 and adds two lines.
                        for (int row = 0; row < oDataTable.Rows.Count; row++)
                        {
                            int employeeId = Convert.ToInt32(oDataTable.GetValue("empID", row));

                            if (row == 0)
                                dataBean.Members.SetCurrentLine(oCFLEvento.Row - 1 + row);
                            else
                                dataBean.Members.Add();

                            // Team code and employee id are written to whichever line
                            // SetCurrentLine or Add left current.
                            dataBean.Members.U_TeamCode = dataBean.U_TeamCode;
                            dataBean.Members.U_EmpId = employeeId;
                        }

                        (dataBean as UIUDOBean).LoadToForm(form);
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
                Form form = menuEvent.CurrentForm;
                try
                {
                    // The three chargehand name sources are emptied on each status change. Errors
                    // here, such as a missing source, are caught and the event carries on.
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
                // Claims only events whose form type is "DORBEFEN_Team".
                return (itemEvent.FormTypeEx == "DORBEFEN_Team");
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }


        /// <summary>
        /// Builds one bracketed condition on lastName. If the chargehand box has text and the
        /// employee's last name is found, the list is limited to that last name. Otherwise it falls
        /// back to any employee whose last name is not null. An id of 0, or a lookup that throws,
        /// gives an empty name and so the fallback.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            Conditions oCons = null;
            // Creates an empty COM Conditions collection from its class id to pass to
            // SetConditions.
            oCons = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            Condition oCon = null;

            EditText edtChargehand = (EditText)form.Items.Item("chhFulBox").Specific;
            if (!String.IsNullOrEmpty(edtChargehand.Value))
            {
                String employeeLastName = GetEmployeeLastName(employeeId);
                if (!String.IsNullOrEmpty(employeeLastName))
                {
                    oCon = oCons.Add();
                    oCon.BracketOpenNum = 1;
                    oCon.Alias = "lastName";
                    oCon.Operation = BoConditionOperation.co_EQUAL;
                    oCon.CondVal = employeeLastName;
                    oCon.BracketCloseNum = 1;
                    // Returning here keeps the NOT_NULL fallback out, so the collection holds
                    // exactly one condition.
                    return oCons;
                }
            }
            oCon = oCons.Add();
            oCon.BracketOpenNum = 1;
            oCon.Alias = "lastName";
            oCon.Operation = BoConditionOperation.co_NOT_NULL;
            oCon.BracketCloseNum = 1;

            return oCons;
        }

        private string GetEmployeeFirstName(int employeeId)
        {
            try
            {
                // Any exception during the lookup, including a missing "firstName" key, yields an
                // empty string.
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
                // Same as the first-name lookup: any failure yields "", which
                // CreateConditionsForChargehandFullName treats as no match.
                return EmployeeTools.GetEmployeeData("", employeeId)["lastName"];
            }
            catch
            {
                return "";
            }
        }

        private string GetShiftCode(string shiftCode)
        {
            // Passes the shift code through with an empty first argument.
            return SchedulingTools.GetShiftTableCode("", shiftCode);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML is found relative to the process working directory at
                // construction time, so a different working directory changes which file is read.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
