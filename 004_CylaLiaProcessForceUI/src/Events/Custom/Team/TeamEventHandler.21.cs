/*
 * Handles item and menu events for forms of type "DORBEFEN_Team", which edit a team with a
 * chargehand and a matrix of member employees. Most handlers follow one pattern: they create an
 * empty team document through the factory, fill it from the form with LoadFromForm, change fields,
 * then write it back with LoadToForm so the form shows the new values. Choose-from-list handling
 * runs in two steps: the Before handlers narrow the chargehand list or pick which member list a
 * matrix column opens, and the After handler copies the chosen employee ids into the team. A
 * "Load" user data source counts matrix-load events to cancel, and resize events go through a
 * restore helper and a resizer built from the form's XML layout.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Interfaces.Forms;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database.SpecialQueryCreator;
using CylaLia.Core.UI.Events;
using CylaLia;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.Core.UI.Tools;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.Core;
using CylaLia.ProcessForce.Tools;
using Microsoft.Win32;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    /// <summary>
    /// Marks the handler with the same form type that HandleEvent checks for on each item event.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]

    [Log(AttributeExclude = true)]
    internal class TeamEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the validation list, the resizer and the restore helper, which later handlers
        /// use without checking for null.
        /// </summary>
        public TeamEventHandler()
        {
            // Only changed values in these items trigger the form round-trip in OnValidateAfter;
            // other items are ignored there.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("teamCodBox");
            itemsToValidate.Add("chhFulBox");
            itemsToValidate.Add("teamMemMtx");
            // Must run before any resize event, because OnFormResizeAfter calls formresizer
            // directly.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A link press on either name column is turned into a linked click on the employee
                // id cell of the same row, so the name columns open the same employee as the id
                // column.
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    var matrix = itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix;
                    ((ICell)matrix.Columns.Item("empIdCol").Cells.Item(itemEvent.Row)).Click(BoCellClickType.ct_Linked, 0);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogTime(LogLevel.None), LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // A form without a "Load" data source, or with a value that is not a number, lets
                // the load go ahead.
                try
                {
                    // "Load" holds a countdown of matrix loads to cancel, for example "2" cancels
                    // the next two loads and leaves "1" and then "0"; at zero or below, loads go
                    // through unchanged.
                    int loadTurn = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (loadTurn > 0)
                    {
                        // Cancels this matrix load before the countdown is lowered.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadTurn - 1).ToString();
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

        [LogTime(LogLevel.None),LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                //changes made to choose chargehand last name that have same firstname

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
                {
                    // The team is read from the form only to get the chargehand id currently on
                    // screen for the list conditions.
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    // The conditions replace any earlier ones, and OnChooseFromListAfter clears
                    // them again once a chargehand is chosen.
                    form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, (team.U_TeamChargehandId)));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogTime(LogLevel.None),LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
                {
                    // The loaded team is used only for its member count, which decides which list
                    // the clicked row opens.
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);

                    var mtx = form.Items.Item("teamMemMtx").Specific as Matrix;
                    Column _firstNameCol = mtx.Columns.Item("fstNamCol");
                    Column _lastNameCol = mtx.Columns.Item("lstNamCol");

                    if (itemEvent.Row == team.Members.Count)
                    {
                        _firstNameCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
                        _lastNameCol.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";

                    }
                    else
                    {
                        _firstNameCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
                        _lastNameCol.ChooseFromListUID = "CFL_MEM_LASTNAME";
                    }
                    // Set on every click because the list UID may have changed, so each column
                    // keeps copying the field it names.
                    _firstNameCol.ChooseFromListAlias = "firstName";
                    _lastNameCol.ChooseFromListAlias = "lastName";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogTime(LogLevel.None), LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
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

        [LogTime(LogLevel.None), LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both conditions are needed, so unchanged values and items outside
                // itemsToValidate leave the form as it is.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                    (team as UIUDOBean).LoadFromForm(form);
                    // When the chargehand full-name box is cleared, the chargehand id is set to 0
                    // so the old id is not written back beside an empty name.
                    if (itemEvent.ItemUID == "chhFulBox" && String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
                    {
                        team.U_TeamChargehandId = 0;
                    }
                    (team as UIUDOBean).LoadToForm(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogTime(LogLevel.None), LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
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

        [LogTime(LogLevel.None),LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper sets this flag, neither the helper nor the resizer handles the
                // event.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The restore helper sees every resize, but only a visible form is laid out again
                // by the resizer.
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

        [LogTime(LogLevel.None), LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable oDataTable = cflEvent.SelectedObjects;

                // SelectedObjects is null when the list closes without a choice, and then nothing
                // changes.
                if (oDataTable != null)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
                    {
                        // Only the first selected row is used for the chargehand, even if more
                        // were returned.
                        int employeeId = Convert.ToInt32(oDataTable.GetValue("empID", 0));
                        Form form = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);
                        team.U_TeamChargehandId = employeeId;
                        (team as UIUDOBean).LoadToForm(form);
                        // Clears the last-name filter set in OnChooseFromListBefore, which
                        // rebuilds it on the next open.
                        form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
                        // A form in add mode stays in add mode; any other mode becomes update mode
                        // so the change can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }


                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                             cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                             cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                             cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
                    {
                        Form form = itemEvent.CurrentForm;
                        ITeam team = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTeam) as ITeam;
                        (team as UIUDOBean).LoadFromForm(form);

                        for (int i = 0; i < oDataTable.Rows.Count; i++)
                        {
                            int employeeId = Convert.ToInt32(oDataTable.GetValue("empID", i));

                            if (i == 0)
                            {
                                // cflEvent.Row is the 1-based matrix row, so the first choice
                                // overwrites document line Row - 1 and later choices are appended
                                // as new lines.
                                team.Members.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                team.Members.Add();
                            }

                            // Each member line gets the team's own code before its employee id is
                            // set.
                            team.Members.U_TeamCode = team.U_TeamCode;

                            team.Members.U_EmpId = employeeId;
                        }

                        (team as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogTime(LogLevel.None), LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the three chargehand name data sources on every form status change; a
                // form lacking any of them is left as it is.
                Form form = menuEvent.CurrentForm;
                try
                {

                    form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;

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

        [LogTime(LogLevel.None), LogDebug(AttributeExclude = true), LogWarning(AttributeExclude = false), LogError(AttributeExclude = false)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool ret = false;
            try
            {
                // Returns true only for the "DORBEFEN_Team" form type, and an error while reading
                // the event is rethrown instead of returning false.
                ret = (itemEvent.FormTypeEx == "DORBEFEN_Team");

            }
            catch (Exception ex)
            {
                throw;
            }
            return ret;
        }

        /// <summary>
        /// When the chargehand full-name box has text and the chargehand's last name is found, the
        /// list is limited to employees with that last name. If the box is empty, or the lookup
        /// gives an empty name (for example for id 0), the condition falls back to every employee
        /// whose last name is not null.
        /// </summary>
        private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
        {
            // Creates an empty Conditions collection by COM activation from a class id.
            var oCons = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            if (!String.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value)) {
                   string employeeLastName = GetEmployeeLastName(employeeId);
                    if (!String.IsNullOrEmpty(employeeLastName))
                    { 
                        Condition oCon = oCons.Add();
                        // A single condition wrapped in one pair of brackets, returned at once so
                        // the fallback condition below is not added to it.
                        oCon.BracketOpenNum = 1;
                        oCon.Alias = "lastName";
                        oCon.Operation = BoConditionOperation.co_EQUAL;
                        oCon.CondVal = employeeLastName;
                        oCon.BracketCloseNum = 1;
                        return oCons;
            } 
       }
            Condition oCond = oCons.Add();
            oCond.BracketOpenNum = 1;
            oCond.Alias = "lastName";
            oCond.Operation = BoConditionOperation.co_NOT_NULL;
            oCond.BracketCloseNum = 1;
            return oCons;
   }

        /// <summary>
        /// Reads the firstName entry of the employee data, and any failure in the lookup gives an
        /// empty string.
        /// </summary>
        private string GetEmployeeFirstName(int employeeId) {
            try
            {
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData(String.Empty, employeeId)["firstName"];

            }
            catch (System.Exception)
            {
                return "";

            }
        }

        /// <summary>
        /// Any failure gives an empty string, which makes CreateConditionsForChargehandFullName use
        /// its not-null fallback.
        /// </summary>
        private string GetEmployeeLastName(int employeeId)
        {
            try
            {
                return CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData(String.Empty, employeeId)["lastName"];

            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Passes the shift code to SchedulingTools to get the shift table code, and exceptions
        /// reach the caller.
        /// </summary>
        private string GetShiftCode(string shiftCode)
        {
          
                return CylaLia.ProcessForce.API.Tools.SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
          
        }

        /// <summary>
        /// The layout path is built from the process's current directory, so the form XML must be
        /// found under UI/Forms/Custom/Team there; a failure leaves the constructor by exception.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
            }
            catch (Exception ex)
            {
                throw;

            }
        }



    }

}
