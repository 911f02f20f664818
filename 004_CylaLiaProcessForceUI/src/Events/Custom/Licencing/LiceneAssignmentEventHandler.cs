/*
 * Drives the licence assignment form: connecting to the licence service, loading or switching the
 * company's licence, and assigning module licences to users. OnClickBefore validates clicks and
 * sets the modulelicenceLimit flag, which OnItemPressedAfter later reads for the same grid cell
 * before it caches the assignment and adjusts the available count. The user grid records
 * lastSelectedUsersGridRowIdx, which later module-grid handling uses to find the user being
 * edited. Changes are held by LicenceManager until item "1" is pressed in update mode, when
 * OnItemPressedBefore saves them. Choosing a different licence goes through the DataSelector form,
 * which calls back into OnDataSelectionAfter.
 */
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers.Licencing;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Licencing
{
    [EnableEvent("DORBEFEN_LicAssign")]
    public class LiceneAssignmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Data table row of the user last picked in grdUsers, used by GetLastSelectedUserName; it
        /// stays -1 until a user row with an assigned company licence has been clicked.
        /// </summary>
        private int lastSelectedUsersGridRowIdx;
        /// <summary>
        /// Set by OnClickBefore when a click on a module's Selected cell is refused, and read by
        /// OnItemPressedAfter for the same cell so a refused change is not cached or counted.
        /// </summary>
        private bool modulelicenceLimit;
        public LiceneAssignmentEventHandler()
        {
            lastSelectedUsersGridRowIdx = -1;

            // Reads the resize layout next to the running executable, so the XML file must ship
            // beside the program.
            InitializeFormResizeInfo();
        }

        //Handling panel switching
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                #region Panel switch
                if (itemEvent.ItemUID == "fldAssign")
                {
                    frm.Freeze(true);
                    frm.Settings.Enabled = true;
                    frm.PaneLevel = 1;
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "fldDetails")
                {
                    frm.Freeze(true);
                    frm.Settings.Enabled = true;
                    frm.PaneLevel = 2;
                    frm.Freeze(false);
                }
                #endregion
            }
            catch (Exception)
            {
                //Ignore switching pane exception
            }
        }

        /// <summary>
        /// Returns true only when LicenceManager.TestConnection succeeds. Both a false result and
        /// an exception show the same status bar message and return false, so callers can simply
        /// return early.
        /// </summary>
        private bool HandleConnection(string formuid)
        {
            try
            {
                var res = LicenceManager.TestConnection();
                if (!res)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_CannotConnectLicenceService");
                }
                return res;
            }
            catch (Exception)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_CannotConnectLicenceService");

                return false;
            }
        }

        /// <summary>
        /// Item "1" pressed in update mode saves the pending user-to-module assignments that
        /// OnItemPressedAfter has been caching in LicenceManager.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region Save License Assigment
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "1")
            {
                if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    LicenceManager.SaveLicenceAssigment();
                }
            }

            #endregion
        }

        /// <summary>
        /// Reads the user name from dtUsers at lastSelectedUsersGridRowIdx, which is a data table
        /// row index taken with GetDataTableRowIndex, not the raw grid row.
        /// </summary>
        private string GetLastSelectedUserName(Form frm)
        {
            var cfdt = frm.DataSources.DataTables.Item("dtUsers");
            return cfdt.GetValue("UserName", lastSelectedUsersGridRowIdx);
        }

        /// <summary>
        /// Unlike the other lookups, this one takes the row position directly; OnItemPressedAfter
        /// passes the clicked grdLicType row.
        /// </summary>
        private string GetModuleLicenceType(Form frm, int pos)
        {
            var cfdt = frm.DataSources.DataTables.Item("dtLicTypes");
            return cfdt.GetValue("LicenceUid", pos);
        }


        /// <summary>
        /// Returns the Y/N text of the Selected column in dtLicAssg for the row of the current
        /// event.
        /// </summary>
        private string GetModuleLicenceSelectedValue(Form frm, ref PItemEvent itemEvent)
        {
            var cfdt = frm.DataSources.DataTables.Item("dtLicAssg");
            return cfdt.GetValue("Selected", itemEvent.Row);
        }

        /// <summary>
        /// Returns the LicType column for the clicked dtLicAssg row; it is passed on as the licence
        /// identifier for counting and checks.
        /// </summary>
        private string GetSelectedLicenceUid(Form frm, ref PItemEvent itemEvent)
        {
            var cfdt = frm.DataSources.DataTables.Item("dtLicAssg");
            return cfdt.GetValue("LicType", itemEvent.Row);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Before item "1" acts in update mode, the server address and port must both be filled
            // in. If either is empty, the event stops bubbling and an exception is raised.
            if(itemEvent.ItemUID == "1")
            {
                if(itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    var licenceServerControl = itemEvent.CurrentForm.Items.Item("tbxLicServ").Specific as EditText;
                    var licenceServerPort = itemEvent.CurrentForm.Items.Item("tbxLSPort").Specific as EditText;
                    if (
                        string.IsNullOrEmpty(licenceServerControl.Value) ||
                        string.IsNullOrEmpty(licenceServerPort.Value)
                    )
                    {
                        SetBubbleEvent(false);
                        throw new Exception("Server address and port cannot be empty.");
                    }
                    // The case-insensitive comparison means a change in letter case alone does not
                    // rewrite the configuration or restart the licence manager.
                    if (!ConfigurationHolder.Configuration[""].LicenseServerAddress.Equals(licenceServerControl.Value.ToString(), StringComparison.InvariantCultureIgnoreCase) || !ConfigurationHolder.Configuration[""].LicenseServerPort.Equals(licenceServerPort.Value.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {                           
                        ConfigurationHolder.Configuration[""].LicenseServerAddress = licenceServerControl.Value;                            
                        ConfigurationHolder.Configuration[""].LicenseServerPort = licenceServerPort.Value;
                        // The new address and port are persisted before the licence manager is
                        // reinitialised with the same values.
                        ConfigurationHolder.Configuration[""].UpdateConfiguration();

                        LicenceManager.InitializeLicenseManager(licenceServerControl.Value, licenceServerPort.Value);
                    }
                }
            }

            #region Module license assignment selected Y/N handling
            if (itemEvent.ItemUID == "grdLicAssg")
            {
                // Row -1 is excluded so clicks on the column header are ignored.
                if (itemEvent.Row > -1 && itemEvent.ColUID == "Selected")
                {
                    //Get number of available licences to assign (only for grid cell - live value)
                    var licenceCount = LicenceManager.GetAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent));
                    var moduleLicenceValue = GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent);

                    // With no licences left for this module, an N cell is refused. Refusing stops
                    // bubbling and sets the flag so OnItemPressedAfter skips caching and counting
                    // for this click.
                    if (licenceCount == 0 && moduleLicenceValue == "N")
                    {
                        SetBubbleEvent(false);
                        modulelicenceLimit = true;
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_NotEnoughLicences");
                    }
                    else
                    {
                        //Validation block - to ensure tool is responding to value change from Y to N on cell only
                        var moduleActionValue = GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent);
                        Console.WriteLine("Module selected value: " + moduleActionValue);

                        // An N cell is also refused when the selected user lacks the matching SAP
                        // licence, checked including indirect licences. Any other case clears the
                        // flag so the after-handler proceeds.
                        if (moduleActionValue == "N" && !LicenceManager.UserHasSapLicenceIncludingIndirect(GetLastSelectedUserName(itemEvent.CurrentForm), GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent), ""))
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

            #endregion
        }

        /// <summary>
        /// Callback from the DataSelector after the user picks a licence. It acts only when a
        /// selector form is registered and the target form is this licence form with at least one
        /// row chosen.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            if(!String.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid))
            {
                if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_LicAssign" && data.Count > 0)
                {
                    Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                    // SortedList keeps keys ordered, so Keys[0] is the lowest key; only that first
                    // chosen row's LicenceUid is used.
                    var licenceUid = data[data.Keys[0]]["LicenceUid"].ToString();
                    var udsSelLic = frm.DataSources.UserDataSources.Item("udsSelLic");
                    var res = LicenceManager.ValidateLicence(licenceUid, CylaLia.Core.Connection.ConnectionHolder.Application.Company.InstallationId, CylaLia.Core.Connection.ConnectionHolder.Application.Company.Localization, CylaLia.Core.Connection.ConnectionHolder.GetCompany("").Version.ToString());
                    // Only an "OK" validation assigns the licence to the current company database
                    // and refreshes the licence file data and module table. It then shows the
                    // licence as installation number followed by localization in brackets, for
                    // example 1234(XY).
                    if (res == "OK")
                    {
                        LicenceManager.AssignCompanyLicence(CylaLia.Core.Connection.ConnectionHolder.Application.Company.DatabaseName, licenceUid);
                        LicenceManager.ClearCache();
                        LicencingUIHelper.SetLicenceFileData(frm, LicenceManager.GetLicenceFileInfo());
                        LicencingUIHelper.FillModuleLicencesTable(frm, LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));
                        udsSelLic.ValueEx = udsSelLic.ValueEx = string.Format("{0}({1})", LicenceManager.CompanyLicenceInfo.InstallationNumber, LicenceManager.CompanyLicenceInfo.LocalizationDesc);
                    }
                    else
                    {
                        // On any other result, the selected licence label is emptied and the
                        // returned code is shown as a translated error.
                        udsSelLic.ValueEx = "";
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage(res), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                }
            } 
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // Folder switching runs first for every item press; the later blocks each check their
            // own ItemUID, so at most one of them acts.
            SwitchPanel(ref itemEvent);

            #region Test Connection
            if (itemEvent.ItemUID == "btnConTest")
            {
                var licenceServerControl = frm.Items.Item("tbxLicServ").Specific as EditText;
                var licenceServerPort = frm.Items.Item("tbxLSPort").Specific as EditText;
                // The same empty-field check as for item "1". TestConnection is then given the
                // values typed in the form, not the saved configuration, so settings can be tried
                // before saving.
                if (
                    string.IsNullOrEmpty(licenceServerControl.Value) ||
                    string.IsNullOrEmpty(licenceServerPort.Value)
                )
                {
                    SetBubbleEvent(false);
                    throw new Exception("Server address and port cannot be empty.");
                }                                       
               
                if (LicenceManager.TestConnection(licenceServerControl.Value, licenceServerPort.Value))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_LicenceServiceConnectionOk");
                }
            }
            #endregion

            #region Load License
            if (itemEvent.ItemUID == "btnLoadLic")
            {
                // Without a working connection to the licence service, the file dialog is never
                // opened.
                if (!HandleConnection(FormUID))
                {
                    return;
                }
                var op = FileDialog.ShowFileDialog();

                // An empty path means the dialog was cancelled, so nothing is loaded.
                if (!string.IsNullOrEmpty(op))
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_LicenceImportInProgress"), BoMessageTime.bmt_Long,
                        BoStatusBarMessageType.smt_Success);
                    try
                    {
                        // The freeze is released in the finally block, so the form is unfrozen
                        // even when loading or assignment throws.
                        frm.Freeze(true);
                        var resp = LicenceManager.LoadLicenceFile(op);
                        if (resp == "OK")
                        {
                            // Takes the first three characters of the company version text; a
                            // version reading 930250 gives 930, which SelectLicenceForCompany
                            // compares with the licences' versions.
                            var SAPMajorVersion = CylaLia.Core.Connection.ConnectionHolder.GetCompany("").Version.ToString().Substring(0, 3);
                            var licenceToAssign = LicenceManager.SelectLicenceForCompany(LicenceManager.GetAvailableLicences(), CylaLia.Core.Connection.ConnectionHolder.Application.Company.InstallationId, SAPMajorVersion, CylaLia.Core.Connection.ConnectionHolder.Application.Company.Localization);
                            string response = null;
                            // Validation runs only when a matching licence was found; otherwise
                            // response stays null and the warning branch runs.
                            if (licenceToAssign != null)
                                response = LicenceManager.ValidateLicence(licenceToAssign.LicenseUid, CylaLia.Core.Connection.ConnectionHolder.Application.Company.InstallationId, CylaLia.Core.Connection.ConnectionHolder.Application.Company.Localization, CylaLia.Core.Connection.ConnectionHolder.GetCompany("").Version.ToString());
                            if (licenceToAssign != null && response == "OK")
                            {
                                // Existing licence info is reset before the new licence is
                                // assigned. The cache is then cleared, so the module table is
                                // filled from the newly assigned licence.
                                LicenceManager.ResetLicenceInfo();
                                LicenceManager.AssignCompanyLicence(CylaLia.Core.Connection.ConnectionHolder.Application.Company.DatabaseName, licenceToAssign.LicenseUid);

                                LicenceManager.ClearCache();
                                LicencingUIHelper.SetLicenceFileData(frm, LicenceManager.GetLicenceFileInfo());
                                LicencingUIHelper.FillModuleLicencesTable(frm, LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));

                                frm.DataSources.UserDataSources.Item("udsSelLic").ValueEx = String.Format("{0}({1})", LicenceManager.CompanyLicenceInfo.InstallationNumber, LicenceManager.CompanyLicenceInfo.LocalizationDesc);
                                LicencingUIHelper.ClearLicenceData(frm);

                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ProcessForceLicenceLoadedSuccessfully");
                            }
                            else
                            {
                                // The file was loaded, but either no licence matched this
                                // installation, version and localization, or validation failed, so
                                // nothing was assigned.
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_LicenceImportedNotAssigned"), BoMessageTime.bmt_Medium,
                        BoStatusBarMessageType.smt_Warning);
                            }

                        }
                        else
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage(resp, BoMessageTime.bmt_Medium, true);
                        }
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            #endregion

            #region Change Licence
            if (itemEvent.ItemUID == "btnLicChng")
            {
                Form DSForm = null;
                try
                {
                    // Looks for an already open DataSelector instance; the exception thrown when
                    // none exists is ignored and leaves DSForm null.
                    DSForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.GetForm("DORBEFEN_DataSelector", 1);
                }
                catch (Exception)
                {
                    //ignored
                }

                // An open selector is brought to the front instead of being opened a second time.
                if (DSForm == null)
                {
                    if (!HandleConnection(FormUID))
                    {
                        return;
                    }
                    // udsLicSAPm set to Y shows licences for every SAP version; otherwise only
                    // those whose SAPVersion equals the company's first three version characters
                    // are kept.
                    var btnChecked = frm.DataSources.UserDataSources.Item("udsLicSAPm").Value.Trim().Equals("Y");
                    var licences = LicenceManager.GetAvailableLicences();
                    if (!btnChecked)
                    {
                        var SAPMajorVersion = CylaLia.Core.Connection.ConnectionHolder.UIDIConnection.GetCompany().Version.ToString().Substring(0, 3);
                        licences = licences.Where(p => p.SAPVersion.Equals(SAPMajorVersion)).ToList();
                    }
                    // Reformats each three-character version for display by inserting a dot after
                    // the first character, so 930 becomes 9.30. This runs after filtering because
                    // the filter compares the unformatted text.
                    licences.ForEach(e => e.SAPVersion = String.Format("{0}.{1}", e.SAPVersion.Substring(0, 1), e.SAPVersion.Substring(1, 2)));
                    LicencingUIHelper.FillLicencesTable(frm, licences);
                    DataTable dt = frm.DataSources.DataTables.Item("dtLicences");

                    // These static properties configure the selector and must be set before
                    // Dispatch loads it. FormUid is the form that OnDataSelectionAfter later
                    // receives.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = FormUID;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = dt;
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceLicenceAvailableLicences");
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceLicenceSelectLicence");
                    // The caption, width and visibility arrays are parallel, one entry per column
                    // of dtLicences. The SAP version column is visible only when all versions are
                    // listed.
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[]
                     {
                      "#", "", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_LicDataSelectorColHeader"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_LicDataSelectorColHeaderSAPVersion")};
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridWidths = new int[]
                     { 20, 150, 150, 255 };
                    CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[]
                     {false, false, true, btnChecked};
                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm(null).Visible = true;
                }
                else
                {
                    DSForm.Select();
                }
            }
            #endregion

            #region User Licences Grid Selected Row
            if (itemEvent.ItemUID == "grdUsers")
            {
                // Grid header clicks report row -1 and are skipped.
                if (itemEvent.Row >= 0)
                {
                    if (!HandleConnection(FormUID))
                    {
                        return;
                    }

                    var udsSelLic = frm.DataSources.UserDataSources.Item("udsSelLic");

                    var usersGridControl = frm.Items.Item("grdUsers");
                    var usersGridSpecific = usersGridControl.Specific as Grid;

                    // Marks the clicked row as selected so the grid visibly shows which user is
                    // being edited.
                    usersGridSpecific.Rows.SelectedRows.Add(itemEvent.Row);

                    // Without a company licence shown in udsSelLic, there is nothing to assign, so
                    // a message is shown and the stored user row is left unchanged.
                    if (String.IsNullOrEmpty(udsSelLic.ValueEx))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_NoPFLicenceAssigned");
                    }
                    else
                    {
                        // Converts the grid row to the data table row, which
                        // GetLastSelectedUserName needs to read the right user.
                        lastSelectedUsersGridRowIdx = usersGridSpecific.GetDataTableRowIndex(itemEvent.Row);

                        frm.Freeze(true);
                        try
                        {
                            var licenceglgy = LicenceManager.GetUserLicences(GetLastSelectedUserName(itemEvent.CurrentForm).ToString(), LicenceManager.CompanyAssignedLicenceUid);
                            LicencingUIHelper.FillUserLicencesTable(frm, licenceglgy);
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }
                                          
                }
            }
            #endregion

            #region Users Licens Module Grid Change Handling
            if (itemEvent.ItemUID == "grdLicAssg")
            {
                if (itemEvent.Row > -1 && itemEvent.ColUID == "Selected")
                {
                    // Runs only when the matching OnClickBefore call accepted the click. The
                    // current grid contents for the user are then cached in LicenceManager until
                    // item "1" saves them.
                    if (!modulelicenceLimit)
                    {
                        var lastselectedusername = GetLastSelectedUserName(frm);
                        LicenceManager.CacheUserLicenceAssigment(lastselectedusername, LicencingUIHelper.GetUserLicenceAssigment(frm, lastselectedusername));

                        #region Dec/Inc Available Licences Counter
                        var value = GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent);
                        // After the click the cell holds its new value. Y means a licence was just
                        // taken, so the module's available count drops by one; N returns one.
                        if (value == "Y")
                        {
                            LicenceManager.UpdateAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent), -1);
                        }
                        else
                        {
                            LicenceManager.UpdateAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent), 1);
                        }
                        #endregion
                        // Reloads the user's licences after the cache and count change, so the
                        // grid reflects the pending state.
                        var licenceglgy = LicenceManager.GetUserLicences(lastselectedusername, LicenceManager.CompanyAssignedLicenceUid);
                        LicencingUIHelper.FillUserLicencesTable(itemEvent.CurrentForm, licenceglgy);
                    }

                }
            }
            #endregion

            #region License Module Grid Selected Row
            if (itemEvent.ItemUID == "grdLicType")
            {
                if (itemEvent.Row >= 0)
                {
                    frm.Freeze(true);
                    try
                    {
                        var licTypesGridControl = itemEvent.CurrentForm.Items.Item("grdLicType");
                        var licTypesGridSpecific = licTypesGridControl.Specific as Grid;

                        licTypesGridSpecific.Rows.SelectedRows.Add(itemEvent.Row);

                        // Looks up the licence type at the clicked row and fills the module detail
                        // fields from LicenceManager.
                        LicencingUIHelper.SetModuleLicenceData(itemEvent.CurrentForm, LicenceManager.GetModuleLicenceUid(GetModuleLicenceType(itemEvent.CurrentForm, itemEvent.Row)));
                    } finally
                    {
                        frm.Freeze(false);
                    }
                    
                }
            }
            #endregion
        }

        /// <summary>
        /// Clears LicenceManager's cache after the form has closed, the same call used after a
        /// company licence is assigned.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            LicenceManager.ClearCache();
        }

        /// <summary>
        /// Routes events to this handler only when they come from a form of type
        /// DORBEFEN_LicAssign.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool ret = itemEvent.FormTypeEx == "DORBEFEN_LicAssign";

            return ret;
        }

        /// <summary>
        /// Builds the path from the directory of the running process's main module, not the working
        /// directory, and stores the resize information in formresizer.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            string pathName = Path.GetDirectoryName((Process.GetCurrentProcess()).MainModule.FileName);
            formresizer = new FormResizeInfo(Path.Combine(pathName, @"UI\Forms\Custom\Licencing\DORBEFEN_LicenceAssignment.xml"));
        }

    }
}
