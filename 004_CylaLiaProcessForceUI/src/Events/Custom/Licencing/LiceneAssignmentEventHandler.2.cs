/*
 * Drives the licence assignment form: it switches panes from folder items, tests the licence
 * server address and port, saves them on update, loads a licence file, and picks the company
 * licence through a data selector. It also ticks module licences on and off for one user at a
 * time. A tick on the module grid passes through two handlers. OnClickBefore checks the free
 * licence count and the user's SAP licence and records any refusal in modulelicenceLimit.
 * OnItemPressedAfter then reads that flag and, if allowed, caches the assignment and shifts the
 * free count. The cached assignment is written by SaveLicenceAssigment when "1" is pressed in
 * update mode, and the cache is cleared when the form closes.
 */
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.Licencing;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Licencing
{
    /// <summary>
    /// Receives item events only for forms whose type is DORBEFEN_LicAssign, as checked in
    /// HandleEvent. It tests and stores the licence server address, picks the company licence and
    /// assigns module licences to users.
    /// </summary>
    [EnableEvent("DORBEFEN_LicAssign")]
    public class LiceneAssignmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set true by OnClickBefore when a tick on the Selected column of grdLicAssg is cancelled,
        /// and false when it is allowed. OnItemPressedAfter skips caching and count changes while
        /// it is true. Only that grid branch writes it, so it keeps the result of the last such
        /// click.
        /// </summary>
        private bool modulelicenceLimit;
        /// <summary>
        /// Row index in the dtUsers data table, not the grid row, of the user last clicked while a
        /// company licence was shown. It starts at -1 and is read by GetLastSelectedUserName.
        /// </summary>
        private int lastSelectedUsersGridRowIdx;

        public LiceneAssignmentEventHandler()
            : base()
        {
            modulelicenceLimit = false;
            lastSelectedUsersGridRowIdx = -1;
            // Loads the resize rules at construction, so formresizer is set before any event
            // reaches the handler.
            InitializeFormResizeInfo();
        }

        #region Helpers
        /// <summary>
        /// Maps the folder items to panes: fldAssign shows pane 1 and fldDetails shows pane 2, and
        /// any other item does nothing. Freezing around the two settings keeps the form from
        /// redrawing between them. Exceptions are swallowed, so a failed switch does not stop the
        /// rest of OnItemPressedAfter, which calls this for every pressed item.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                Form licassignForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "fldAssign")
                {
                    licassignForm.Freeze(true);
                    licassignForm.Settings.Enabled = true;
                    licassignForm.PaneLevel = 1;
                    licassignForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "fldDetails")
                {
                    licassignForm.Freeze(true);
                    licassignForm.Settings.Enabled = true;
                    licassignForm.PaneLevel = 2;
                    licassignForm.Freeze(false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gate used before any server work in OnItemPressedAfter. It tests the connection with the
        /// settings LicenceManager already holds, not the text boxes. It shows the same status
        /// message on a false result or an exception and returns false in both cases.
        /// </summary>
        private bool HandleConnection(string formuid)
        {
            try
            {
                bool result = LicenceManager.TestConnection();
                if (!result)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_CannotConnectLicenceService");
                }
                return result;
            }
            catch (Exception)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_CannotConnectLicenceService");
                return false;
            }
        }
        #endregion
        #region EventHandling
        /// <summary>
        /// Pressing item "1" while the form is in update mode makes LicenceManager persist the
        /// assignments cached by OnItemPressedAfter. Other items and modes do nothing here.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form lic_assignment_form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "1" && lic_assignment_form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    LicenceManager.SaveLicenceAssigment();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// Reads UserName at the stored data table row, so it only names the right user after a
        /// click on grdUsers has set that index.
        /// </summary>
        private string GetLastSelectedUserName(Form frm)
        {
            DataTable dtUsers = frm.DataSources.DataTables.Item("dtUsers");
            return dtUsers.GetValue("UserName", lastSelectedUsersGridRowIdx);
        }
        /// <summary>
        /// Reads LicenceUid from dtLicTypes at the given position; the caller passes the grid row
        /// directly.
        /// </summary>
        private string GetModuleLicenceType(Form frm, int pos)
        {
            DataTable dtLicTypes = frm.DataSources.DataTables.Item("dtLicTypes");
            return dtLicTypes.GetValue("LicenceUid", pos);
        }
        /// <summary>
        /// Returns the Selected cell of the clicked dtLicAssg row; callers compare it with "Y" and
        /// "N".
        /// </summary>
        private string GetModuleLicenceSelectedValue(Form frm, ref PItemEvent itemEvent)
        {
            DataTable dtLicAssg = frm.DataSources.DataTables.Item("dtLicAssg");
            return dtLicAssg.GetValue("Selected", itemEvent.Row);
        }
        /// <summary>
        /// Returns the LicType column of the clicked dtLicAssg row, and callers pass that value on
        /// as the licence uid.
        /// </summary>
        private string GetSelectedLicenceUid(Form frm, ref PItemEvent itemEvent)
        {
            DataTable dtLicAssg = frm.DataSources.DataTables.Item("dtLicAssg");
            return dtLicAssg.GetValue("LicType", itemEvent.Row);
        }

        /// <summary>
        /// Runs two independent checks before a click is processed: saving server settings for item
        /// "1" in update mode, and vetting a tick in the module assignment grid.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    EditText licserv_tbx = itemEvent.CurrentForm.Items.Item("tbxLicServ").Specific as SAPbouiCOM.EditText;
                    EditText licPort_tbx = itemEvent.CurrentForm.Items.Item("tbxLSPort").Specific as SAPbouiCOM.EditText;
                    // An empty address or port cancels the click through SetBubbleEvent(false) and
                    // then throws, so neither the configuration nor the licence manager is
                    // touched.
                    if (string.IsNullOrEmpty(licserv_tbx.Value) || string.IsNullOrEmpty(licPort_tbx.Value))
                    {
                        SetBubbleEvent(false);
                        throw new Exception("Server address and port cannot be empty.");
                    }

                    // The configuration is rewritten and LicenceManager reinitialised only when
                    // the address or the port differs, compared case-insensitively. For example,
                    // the same address with port 30000 changed to 30001 takes this branch.
                    if (!(ConfigurationHolder.Configuration[""].LicenseServerAddress.Equals(licserv_tbx.Value.ToString(), StringComparison.InvariantCultureIgnoreCase) && ConfigurationHolder.Configuration[""].LicenseServerPort.Equals(licPort_tbx.Value.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        ConfigurationHolder.Configuration[""].LicenseServerAddress = licserv_tbx.Value;
                        ConfigurationHolder.Configuration[""].LicenseServerPort = licPort_tbx.Value;
                        ConfigurationHolder.Configuration[""].UpdateConfiguration();
                        LicenceManager.InitializeLicenseManager(licserv_tbx.Value, licPort_tbx.Value, "");
                    }
                }

                // Only clicks on the Selected checkbox of a real row (Row above -1) are vetted.
                if (itemEvent.ItemUID == "grdLicAssg" && itemEvent.Row > -1 && itemEvent.ColUID == "Selected")
                {
                    // Despite the variable name, this holds the free licence count for the clicked
                    // licence type.
                    int assignedlicenceCount = LicenceManager.GetAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent));
                    string licenceSelected = GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent);
                    // "N" means the box is about to be ticked. With a free count of 0, ticking is
                    // cancelled, but unticking a "Y" row is still allowed.
                    if (assignedlicenceCount == 0 && licenceSelected == "N")
                    {
                        SetBubbleEvent(false);
                        modulelicenceLimit = true;
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_NotEnoughLicences");
                    }
                    else
                    {
	                    string moduleLicenceSelected = GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent);
                        System.Console.WriteLine("Module selected value: " +moduleLicenceSelected);
                        // Ticking also requires the last selected user to hold a matching SAP
                        // licence, indirect ones included. Unticking skips this check and clears
                        // the flag.
                        if (moduleLicenceSelected == "N" && !LicenceManager.UserHasSapLicenceIncludingIndirect(
                                GetLastSelectedUserName(itemEvent.CurrentForm),
                                GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent),
                                ""
                            ))
                        {
                            SetBubbleEvent(false);
                            modulelicenceLimit = true;
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_UserDoNotHaveCorrespondingSapLicenceAssigned");
                        }
                        else
                        {
                            modulelicenceLimit = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Called after a data selector returns rows. It acts only when DataSelectorHolder holds a
        /// form uid and the target form's type is DORBEFEN_LicAssign.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_LicAssign")
                {
                    if (data.Count > 0)
                    {
                        Form currentForm = ConnectionHolder.Application.Forms.Item(FormUid);

                        // Only the first selected row, taken by the lowest sorted key, is used,
                        // and its LicenceUid must be present.
                        var licenceuid = data[data.Keys[0]]["LicenceUid"].ToString();

                        UserDataSource selectedLicUds = currentForm.DataSources.UserDataSources.Item("udsSelLic");
                        // The licence is validated against the client's installation id,
                        // localization and company version; any text other than "OK" is treated as
                        // a translation key for the error.
                        string validationText = LicenceManager.ValidateLicence(licenceuid,ConnectionHolder.Application.Company.InstallationId,ConnectionHolder.Application.Company.Localization,ConnectionHolder.GetCompany("").Version.ToString());
                        if (validationText == "OK")
	                    {
                            // Assigning first and then clearing the cache lets the following reads
                            // of licence file info, modules and CompanyLicenceInfo reflect the new
                            // company licence.
                            LicenceManager.AssignCompanyLicence(ConnectionHolder.Application.Company.DatabaseName, licenceuid, "");
                            LicenceManager.ClearCache();
                            LicencingUIHelper.SetLicenceFileData(currentForm, LicenceManager.GetLicenceFileInfo());
                            LicencingUIHelper.FillModuleLicencesTable(currentForm, LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));
                            // Shows the chosen licence as the installation number followed by the
                            // localization description in brackets; a non-empty udsSelLic is later
                            // what allows user rows to load.
                            selectedLicUds.ValueEx = selectedLicUds.ValueEx = string.Format("{0}({1})", LicenceManager.CompanyLicenceInfo.InstallationNumber, LicenceManager.CompanyLicenceInfo.LocalizationDesc);
                        }
                        else
                        {
                            // Clearing the field on failure marks that no company licence is
                            // selected, so clicks on grdUsers then show
                            // DORBEFEN_NoPFLicenceAssigned.
                            selectedLicUds.ValueEx = "";
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(validationText), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                    }   
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A chain of independent ItemUID checks, each for one button or grid, after SwitchPanel
        /// has handled any folder press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form currentForm = itemEvent.CurrentForm;
                SwitchPanel(ref itemEvent);
                if (itemEvent.ItemUID == "btnConTest")
                {
                    EditText licserv_tbx = currentForm.Items.Item("tbxLicServ").Specific as SAPbouiCOM.EditText;
                    EditText licPort_tbx = currentForm.Items.Item("tbxLSPort").Specific as SAPbouiCOM.EditText;
                    // The same emptiness rule as the save path: cancel, then throw.
                    if (string.IsNullOrEmpty(licserv_tbx.Value) || string.IsNullOrEmpty(licPort_tbx.Value))
                    {
                        SetBubbleEvent(false);
                        throw new Exception("Server address and port cannot be empty.");
                    }

                    // Tests the values typed in the boxes, so a connection can be checked before
                    // anything is saved; only success shows a message here.
                    if (LicenceManager.TestConnection(licserv_tbx.Value, licPort_tbx.Value))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_LicenceServiceConnectionOk");
                    }
                }
                if (itemEvent.ItemUID == "btnLoadLic")
                {
                    if (this.HandleConnection(FormUID))
                    {
                        //Load the choosen licence file
                        string openFilePath = CylaLia.Core.UI.FileDialogs.FileDialog.ShowFileDialog();
                        // An empty path means the dialog was closed without a file, and nothing is
                        // loaded.
                        if (!string.IsNullOrEmpty(openFilePath))
                        {
                            try
                            {
                                // The finally block unfreezes the form even when loading or
                                // refreshing throws.
                                currentForm.Freeze(true);
                                string result = LicenceManager.LoadLicenceFile(openFilePath, "");
                                if (result == "OK")
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_ProcessForceLicenceLoadedSuccessfully");
                                    // Licence info is reset after a successful load, and the form
                                    // is refreshed only if a company licence uid is still
                                    // assigned.
                                    LicenceManager.ResetLicenceInfo();
                                    if (!string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                                    {
                                        LicencingUIHelper.SetLicenceFileData(currentForm, LicenceManager.GetLicenceFileInfo());
                                        LicencingUIHelper.FillModuleLicencesTable(currentForm, LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));
                                        LicencingUIHelper.ClearLicenceData(currentForm);
                                    }
                                }
                                else
                                {
                                    // Any result other than "OK" is shown directly in the status
                                    // bar.
                                    StatusBarTools.DisplayMessage(result, BoMessageTime.bmt_Medium, true);
                                }
                            }
                            finally
                            {
                                currentForm.Freeze(false);
                            }
                        }


                    }
                }

                if (itemEvent.ItemUID == "btnLicChng")
                {
                    // GetForm throws when no data selector form is open; the exception is
                    // swallowed and leaves this null, which is how an open selector is detected.
                    Form dataSelectorForm = null;

                    try
                    {
                        dataSelectorForm = ConnectionHolder.Application.Forms.GetForm("DORBEFEN_DataSelector", 1);
                    }
                    catch (Exception) { }

                    if (dataSelectorForm == null)
                    {
                        if (this.HandleConnection(FormUID))
                        {
                            // "ynYes".Substring(2, 1) is "Y", so the flag is true when udsLicSAPm
                            // holds Y once trimmed.
                            bool isSAPmainVersion = currentForm.DataSources.UserDataSources.Item("udsLicSAPm").Value.Trim().Equals(BoYesNoEnum.ynYes.ToString().Substring(2, 1));
                            var licences = LicenceManager.GetAvailableLicences();
                            if (!isSAPmainVersion)
                            {
                                //Show only Licences that correspond to the main SAP release version.
                                //So if the SAP company is on 9.3, show all licences 9.3.1, 9.3.2, etc.
                                //Do not show licence for 9.0, 9.1, 9.2
                                string SAPMajorVersion = ConnectionHolder.UIDIConnection.GetCompany().Version.ToString().Substring(0, 3);
                                // The filter keeps licences whose SAPVersion equals the first
                                // three characters of the company version string exactly.
                                licences = licences.Where(p => p.SAPVersion.Equals(SAPMajorVersion)).ToList();
                            }
                            // Rewrites each version as its first character, a dot and the next two
                            // characters, so SAPVersion must have at least three characters; "930"
                            // becomes "9.30".
                            licences.ForEach(e => e.SAPVersion = string.Format("{0}.{1}", e.SAPVersion.Substring(0, 1), e.SAPVersion.Substring(1, 2)));//Add dots to SAP version 92 -> 9.2
                            LicencingUIHelper.FillLicencesTable(currentForm, licences);
                            DataTable dtSelector = currentForm.DataSources.DataTables.Item("dtLicences");
                            // The static DataSelectorForm settings must be filled before the form
                            // is dispatched. Captions, widths and visibility each hold one entry
                            // per column, four in all, and the SAP version column is shown only
                            // when every version is listed.
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.DataTable = dtSelector;
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceLicenceAvailableLicences");
                            DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceLicenceSelectLicence");
                            DataSelectorForm.GridCaptions = new string[] { "#", "", Translation.GetTranslatedMessage("DORBEFEN_LicDataSelectorColHeader"), Translation.GetTranslatedMessage("DORBEFEN_LicDataSelectorColHeaderSAPVersion") };
                            DataSelectorForm.GridWidths = new int[] { 20, 150, 150, 255 };
                            DataSelectorForm.GridVisibles = new bool[] { false, false, true, isSAPmainVersion };
                            
                            FormDispatcher.Dispatch("DataSelector").LoadForm().Visible = true;
                        }
                    }
                    else
                    {
                        // An already open selector is brought forward instead of opening a second
                        // one.
                        dataSelectorForm.Select();
                    }
                }

                if (itemEvent.ItemUID == "grdUsers" && itemEvent.Row >= 0)
                {
                    if (this.HandleConnection(FormUID))
                    {
                        UserDataSource selectedLicUds = currentForm.DataSources.UserDataSources.Item("udsSelLic");
                        SAPbouiCOM.Grid usersGrid = currentForm.Items.Item("grdUsers").Specific as SAPbouiCOM.Grid;
                        // The clicked row is highlighted even when no company licence is selected.
                        usersGrid.Rows.SelectedRows.Add(itemEvent.Row);
                        if (string.IsNullOrEmpty(selectedLicUds.ValueEx))
                            StatusBarTools.DisplayMessage("DORBEFEN_NoPFLicenceAssigned");
                        else
                        {
                            // The grid row is converted to a data table row, so a sorted grid
                            // still reads the right user from dtUsers.
                            lastSelectedUsersGridRowIdx = usersGrid.GetDataTableRowIndex(itemEvent.Row);
                            currentForm.Freeze(true);
                            try
                            {
                                List<UserLicenseAssignment> userlicences = LicenceManager.GetUserLicences(GetLastSelectedUserName(itemEvent.CurrentForm).ToString(), LicenceManager.CompanyAssignedLicenceUid);
                                LicencingUIHelper.FillUserLicencesTable(currentForm, userlicences);
                            }
                            finally { currentForm.Freeze(false); }
                        }
                    }
                }

                if (itemEvent.ItemUID == "grdLicAssg" && itemEvent.Row > -1 && itemEvent.ColUID == "Selected" && !modulelicenceLimit)
                {
                    string username = GetLastSelectedUserName(currentForm);
                    // Caches the whole assignment read from the form for this user;
                    // OnItemPressedBefore later saves it.
                    LicenceManager.CacheUserLicenceAssigment(username, LicencingUIHelper.GetUserLicenceAssigment(currentForm, username));
                    // After the press, the cell shows the new state: "Y" takes one licence from
                    // the free count and "N" returns one. For example, a free count of 3 becomes 2
                    // after a tick.
                    if (GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent) == "Y")
                    {
                        LicenceManager.UpdateAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent), -1);
                    }
                    else
                    {
                        LicenceManager.UpdateAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent), 1);
                    }
                    // The user's licence grid is refilled after the count change, so the table
                    // matches LicenceManager.
                    List<UserLicenseAssignment> userlicences = LicenceManager.GetUserLicences(username, LicenceManager.CompanyAssignedLicenceUid);
                    LicencingUIHelper.FillUserLicencesTable(itemEvent.CurrentForm, userlicences);
                }
                // Shows the details of the module licence picked in grdLicType; freezing hides the
                // intermediate redraws.
                if (itemEvent.ItemUID == "grdLicType" && itemEvent.Row >= 0) //Change module licence grid row selection
                {
                    currentForm.Freeze(true);
                    try
                    {
                        SAPbouiCOM.Grid licTypeGrid = currentForm.Items.Item("grdLicType").Specific as SAPbouiCOM.Grid;
                        licTypeGrid.Rows.SelectedRows.Add(itemEvent.Row);
                        LicencingUIHelper.SetModuleLicenceData(itemEvent.CurrentForm, LicenceManager.GetModuleLicenceUid(GetModuleLicenceType(itemEvent.CurrentForm,itemEvent.Row)));
                    }
                    finally { currentForm.Freeze(false); }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Clears the LicenceManager cache when the form closes, whether or not the assignment was
        /// saved.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                LicenceManager.ClearCache();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This filter limits every handler in the class to forms of type DORBEFEN_LicAssign.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            try
            {
                bool result =  itemEvent.FormTypeEx == "DORBEFEN_LicAssign";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Decided not to move to helper classes.
        /// <summary>
        /// Initializes the form resize information from the resizing rules in the xml.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The XML path is resolved from the folder of the running process's main executable,
            // not from this assembly's location.
            var path = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            formresizer = new FormResizeInfo(Path.Combine(path, @"UI\Forms\Custom\Licencing\DORBEFEN_LicenceAssignment.xml"));
        }
        #endregion

    }
}
