/*
 * Drives the licence-assignment form: it checks and stores the licence server address, loads
 * licence files, lets the user pick a company licence through the shared data selector, and ticks
 * module licences per user. Events arrive through overrides filtered by HandleEvent. A click on
 * the users grid stores a data-table row index that later reads of user id and name depend on. A
 * module-licence click is checked in OnClickBefore, which sets modulelicenceLimit so the
 * after-press handler skips its bookkeeping for a refused toggle. LicenceManager holds the working
 * state; OK in update mode saves it, and closing the form clears its cache.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Licencing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using SAPbouiCOM;

    using CylaLia.Core.Connection;

    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.DataSelector;
    using CylaLia.Core.UI.FileDialogs;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Tools.DataSelector;

    using License.Data;

    using CylaLia.Core.Licencing;

    using CylaLia.ProcessForce.UI.Events.Helpers.Licencing;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using CylaLia.ProcessForce.API.Configuration;

    [EnableEvent("DORBEFEN_LicAssign")]
    public partial class LiceneAssignmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with no user row chosen (-1) and loads the resize layout from the form's XML
        /// definition.
        /// </summary>
        public LiceneAssignmentEventHandler()
        {
            lastSelectedUsersGridRowIdx = -1;
            isFormResizedForInitialization = true;
            InitializeFormResizeInfo();

        }

        /// <summary>
        /// Maps the two folder tabs to pane levels: fldAssign shows pane 1 and fldDetails pane 2,
        /// while any other item leaves the pane as it is. Freezing around the change keeps the form
        /// from redrawing between steps, and exceptions are caught here, so a tab click does not
        /// stop the after-press handler that calls this.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "fldAssign")
                {
                    oForm.Freeze(true);

                    oForm.Settings.Enabled = true;
                    oForm.PaneLevel = 1;

                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "fldDetails")
                {
                    oForm.Freeze(true);

                    oForm.Settings.Enabled = true;
                    oForm.PaneLevel = 2;

                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns whether the licence service answers the default connection test, and shows the
        /// cannot-connect message both when the test returns false and when it throws; callers
        /// abandon their action on false.
        /// </summary>
        private bool HandleConnection(string formuid)
        {
            try
            {
                var res = LicenceManager.TestConnection();
                if (!res)
                    StatusBarTools.DisplayMessage("DORBEFEN_CannotConnectLicenceService");
                return res;
            }
            catch (Exception)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_CannotConnectLicenceService");
                return false;
            }
        }

        /// <summary>
        /// Pressing the OK item (UID 1) while the form is in update mode writes the pending
        /// assignments through LicenceManager in the before-event, ahead of the standard OK
        /// processing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form myForm = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "1" && myForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                LicenceManager.SaveLicenceAssigment();
            }
        }

        /// <summary>
        /// Reads dtUsers at lastSelectedUsersGridRowIdx, the data-table row stored by the last
        /// users-grid click; until such a click it is -1 from the constructor.
        /// </summary>
        private int GetLastSelectedUserId(Form frm){
            var dt = frm.DataSources.DataTables.Item("dtUsers");
            return dt.GetValue("UserId", lastSelectedUsersGridRowIdx);
        }

        /// <summary>
        /// Uses the same row index as GetLastSelectedUserId; this name is the key for user licence
        /// lookups, the SAP licence check and the assignment cache.
        /// </summary>
        private string GetLastSelectedUserName(Form frm)
        {
            var dt = frm.DataSources.DataTables.Item("dtUsers");

            return dt.GetValue("UserName", lastSelectedUsersGridRowIdx);
        }

        /// <summary>
        /// pos is a row of dtLicTypes; the module grid handler passes the clicked grid row as
        /// given.
        /// </summary>
        private string GetModuleLicenceType(Form frm, int pos)
        {
            var dt = frm.DataSources.DataTables.Item("dtLicTypes");
            return dt.GetValue("LicenceUid", pos);
        }

        /// <summary>
        /// Callers treat N from this cell in OnClickBefore as an unticked box about to be ticked,
        /// and Y in OnItemPressedAfter as a box that has just been ticked.
        /// </summary>
        private string GetModuleLicenceSelectedValue(Form frm, ref PItemEvent itemEvent)
        {
            var dt = frm.DataSources.DataTables.Item("dtLicAssg");
            return dt.GetValue("Selected", itemEvent.Row);
        }

        /// <summary>
        /// The LicType column of the same row is what LicenceManager receives as the licence UID
        /// for counts and checks.
        /// </summary>
        private string GetSelectedLicenceUid(Form frm, ref PItemEvent itemEvent)
        {
            var dt = frm.DataSources.DataTables.Item("dtLicAssg");
            return dt.GetValue("LicType", itemEvent.Row);
        }


        /// <summary>
        /// Covers two cases before SAP handles a click: the OK item in update mode, and the
        /// Selected column of the module-assignment grid.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                var tbxLicServ = itemEvent.CurrentForm.Items.Item("tbxLicServ").Specific as EditText;
                var tbxLSPort = itemEvent.CurrentForm.Items.Item("tbxLSPort").Specific as EditText;

                // An empty server or port cancels the click and throws, so nothing is saved or
                // reconfigured.
                if (String.IsNullOrEmpty((tbxLicServ.Value)) || String.IsNullOrEmpty((tbxLSPort.Value)))
                {
                    SetBubbleEvent(false);
                    throw new Exception("Server address and port cannot be empty.");
                }
                else
                {
                    // The configuration is rewritten and the licence manager reinitialised only
                    // when the address or port differs; the comparison ignores case, so the same
                    // host typed in other letter case changes nothing.
                    if (!(ConfigurationHolder.Configuration[""].LicenseServerAddress.Equals(tbxLicServ.Value.ToString(), StringComparison.InvariantCultureIgnoreCase)
                        && ConfigurationHolder.Configuration[""].LicenseServerPort.Equals(tbxLSPort.Value.ToString(), StringComparison.InvariantCultureIgnoreCase))) { 
                        ConfigurationHolder.Configuration[""].LicenseServerAddress = tbxLicServ.Value;
                        ConfigurationHolder.Configuration[""].LicenseServerPort = tbxLSPort.Value;
                        ConfigurationHolder.Configuration[""].UpdateConfiguration();
                        LicenceManager.InitializeLicenseManager(tbxLicServ.Value, tbxLSPort.Value, "");
                    }
                }
            }
            if (itemEvent.ItemUID == "grdLicAssg")
            {
                // Row -1 is the column header; only data rows of the Selected column are checked.
                if (itemEvent.Row > -1 && itemEvent.ColUID == "Selected")
                {
                    var avLicCount = LicenceManager.GetAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent));
                    var moduleLicenceSelectedValue = GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent);

                    // N means the box is still unticked, so this click would take a licence; with
                    // a count of 0 left the toggle is cancelled. Unticking passes both checks in
                    // this method.
                    if (avLicCount == 0 && moduleLicenceSelectedValue == "N")
                    {
                        SetBubbleEvent(false);
                        // modulelicenceLimit tells OnItemPressedAfter to skip the cache and count
                        // updates for this refused toggle.
                        modulelicenceLimit = true;
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_NotEnoughLicences");
                        return;
                    }
                    var val = GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent);
                    Console.WriteLine("Module selected value: " + val);
                    // A user may take a module licence only when LicenceManager finds a matching
                    // SAP licence for them, counting indirect ones; the user is the one from the
                    // last users-grid click.
                    if (val == "N" && (!LicenceManager.UserHasSapLicenceIncludingIndirect(GetLastSelectedUserName(itemEvent.CurrentForm), GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent),"")))
                    {
                        SetBubbleEvent(false);
                        modulelicenceLimit = true;
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_UserDoNotHaveCorrespondingSapLicenceAssigned");
                        return;
                    }

                    // Both checks passed, or the box is being unticked, so the after-press handler
                    // may record the change.
                    modulelicenceLimit = false;
                }
            }
        }

        /// <summary>
        /// Runs after the shared data selector returns rows; it acts only when a selector form UID
        /// is held and the target form is of the licence-assignment type.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, Object>> data)
        {
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_LicAssign")
            {
                if (data.Count > 0)
                {
                    var frm = ConnectionHolder.Application.Forms.Item(FormUid);
                    // SortedList keys are ordered, so Keys[0] is the lowest key, and only that
                    // row's LicenceUid is used even when several rows come back.
                    var type = data[data.Keys[0]]["LicenceUid"].ToString();
                    UserDataSource datasource_licence = frm.DataSources.UserDataSources.Item("udsSelLic");

                    // The licence is checked against this installation's id, localization and
                    // company version; the result is OK or a message key that the else branch
                    // translates.
                    var res = LicenceManager.ValidateLicence(type, ConnectionHolder.Application.Company.InstallationId, ConnectionHolder.Application.Company.Localization, ConnectionHolder.GetCompany("").Version.ToString());
                    
                    if (res == "OK")
                    {
                        // The cache is cleared right after the assignment and before the panels
                        // are refilled from CompanyAssignedLicenceUid. udsSelLic then shows
                        // installation number and localization description in brackets, e.g. 1234
                        // and X give 1234(X).
                        LicenceManager.AssignCompanyLicence(ConnectionHolder.Application.Company.DatabaseName, type, "");

                       
                        LicenceManager.ClearCache();
                        LicencingUIHelper.SetLicenceFileData(frm, LicenceManager.GetLicenceFileInfo());
                        LicencingUIHelper.FillModuleLicencesTable(frm, LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));
                        datasource_licence.ValueEx = String.Format("{0}({1})", LicenceManager.CompanyLicenceInfo.InstallationNumber, LicenceManager.CompanyLicenceInfo.LocalizationDesc);
                    }
                    else
                    {
                        // Clearing udsSelLic matters: the users-grid branch refuses to load user
                        // licences while this value is empty.
                        datasource_licence.ValueEx = "";
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(res), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
        }

        /// <summary>
        /// Each branch tests its own item UID, so one press runs at most one of them; SwitchPanel
        /// runs first for every press and ignores items other than the two folders.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            SwitchPanel(ref itemEvent);

            if (itemEvent.ItemUID == "btnConTest")
            {
                var tbxLicServ = frm.Items.Item("tbxLicServ").Specific as EditText;
                var tbxLSPort = frm.Items.Item("tbxLSPort").Specific as EditText;

                // Same empty-field rule as the OK click; this branch only reports a successful
                // test.
                if (String.IsNullOrEmpty((tbxLicServ.Value)) || String.IsNullOrEmpty((tbxLSPort.Value)))
                {
                    SetBubbleEvent(false);
                    throw new Exception("Server address and port cannot be empty.");
                }
                else
                {
                    if (LicenceManager.TestConnection(tbxLicServ.Value, tbxLSPort.Value))
                        StatusBarTools.DisplayMessage("DORBEFEN_LicenceServiceConnectionOk");
                }
            }

            if (itemEvent.ItemUID == "btnLoadLic")
            {
                // The service must answer before the file dialog opens; an empty returned path
                // does nothing.
                if (!HandleConnection(FormUID)) return;
                var selectedFile = FileDialog.ShowFileDialog();
                if (!String.IsNullOrEmpty(selectedFile))
                {
                    try
                    {
                        frm.Freeze(true);
                        var loadMessage = LicenceManager.LoadLicenceFile(selectedFile, "");

                        // Any return other than OK is shown as error text as it stands. After
                        // success the licence info is reset, and the panels are refilled and
                        // ClearLicenceData called only when the company already has a licence
                        // assigned.
                        if (loadMessage == "OK")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ProcessForceLicenceLoadedSuccessfully");
                            LicenceManager.ResetLicenceInfo();

                            if (!String.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid)) 
                            {
                                LicencingUIHelper.SetLicenceFileData(frm, LicenceManager.GetLicenceFileInfo());
                                LicencingUIHelper.FillModuleLicencesTable(frm, LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));
                                LicencingUIHelper.ClearLicenceData(frm);
                            }
                        }
                        else
                            StatusBarTools.DisplayMessage(loadMessage, BoMessageTime.bmt_Medium, true);
                    }
                    finally
                    {
                        // Unfreezing sits in finally so a failed load still leaves the form
                        // redrawn.
                        frm.Freeze(false);
                    }
                }
            }

            if (itemEvent.ItemUID == "btnLicChng")
            {
                Form dataSelectorForm = null;
                try
                {
                    // GetForm throws when there is no such selector form, so an exception leaves
                    // dataSelectorForm null; an already open selector is only brought to the front
                    // instead of being filled again.
                    dataSelectorForm = ConnectionHolder.Application.Forms.GetForm("DORBEFEN_DataSelector", 1);
                }
                catch (System.Exception)
                {
                }

                if (dataSelectorForm == null)
                {
                    if (!HandleConnection(FormUID)) return;
                    // With udsLicSAPm set to Y, licences for every SAP version are listed with a
                    // version column; otherwise only licences whose SAPVersion equals the first
                    // three characters of the company's version string remain.
                    var IsSAPVisible = frm.DataSources.UserDataSources.Item("udsLicSAPm").Value.Trim().Equals("Y");
                    var licenceList = LicenceManager.GetAvailableLicences();

                    if (!IsSAPVisible)
                    {
                        var SAPMajorVersion = ((IDIConnection)ConnectionHolder.UIDIConnection).GetCompany().Version.ToString().Substring(0, 3);
                        licenceList = licenceList.Where(p => p.SAPVersion.Equals(SAPMajorVersion)).ToList();
                    }
                    // Filtering has to happen before this reformatting, which turns 930 into 9.30
                    // (first character, dot, next two); a reformatted value would no longer match
                    // the three-character prefix. Each SAPVersion needs at least three characters.
                    licenceList.ForEach(e => { e.SAPVersion = String.Format("{0}.{1}", e.SAPVersion.Substring(0, 1), e.SAPVersion.Substring(1, 2)); });
                    LicencingUIHelper.FillLicencesTable(frm, licenceList);

                    var dataTable = frm.DataSources.DataTables.Item("dtLicences");

                    // The selector is set up through static properties before LoadForm; the four
                    // captions, widths and visibility flags line up column by column, hiding the
                    // first two columns and showing the version column only when all SAP versions
                    // are listed.
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.DataTable = dataTable;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceLicenceAvailableLicences");
                    DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceLicenceSelectLicence");
                    DataSelectorForm.GridCaptions = new[] { "#", "", Translation.GetTranslatedMessage("DORBEFEN_LicDataSelectorColHeader"), Translation.GetTranslatedMessage("DORBEFEN_LicDataSelectorColHeaderSAPVersion") };
                    DataSelectorForm.GridWidths = new[] { 20, 150, 150, 255 };
                    DataSelectorForm.GridVisibles = new[] { false, false, true, IsSAPVisible};

                    var loadedForm = FormDispatcher.Dispatch("DataSelector").LoadForm();
                    loadedForm.Visible = true;
                }
                else
                    dataSelectorForm.Select();
            }
            // if clicked in user grid
            if (itemEvent.ItemUID == "grdUsers" && itemEvent.Row >= 0)
            {
                if (!HandleConnection(FormUID)) return;
                UserDataSource datasource_licence = frm.DataSources.UserDataSources.Item("udsSelLic");

                // The clicked row is marked selected even when no company licence is set; the
                // stored row index changes only after that check.
                Grid grd = frm.Items.Item("grdUsers").Specific as Grid;
                grd.Rows.SelectedRows.Add(itemEvent.Row);
                if (String.IsNullOrEmpty(datasource_licence.ValueEx))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_NoPFLicenceAssigned");
                    return;
                }
                else
                {
                    // GetDataTableRowIndex turns the grid row into its dtUsers row, which can
                    // differ from the visible row; both GetLastSelectedUser readers use this
                    // value.
                    lastSelectedUsersGridRowIdx = grd.GetDataTableRowIndex(itemEvent.Row);
                    frm.Freeze(true);
                    try
                    {
                        var user_licences = LicenceManager.GetUserLicences(GetLastSelectedUserName(itemEvent.CurrentForm).ToString(), LicenceManager.CompanyAssignedLicenceUid);

                        LicencingUIHelper.FillUserLicencesTable(frm, user_licences);

                    }
                    finally {
                        frm.Freeze(false);
                    }
                }
            }

            // Load selected user licence assigment
            if (itemEvent.ItemUID == "grdLicAssg" && itemEvent.Row > -1 && itemEvent.ColUID == "Selected" && !modulelicenceLimit)
            {
                // Runs only when OnClickBefore did not refuse the toggle. The user's current grid
                // assignment is cached first, then the available count moves by one: a tick (Y)
                // takes a licence (-1), an untick gives one back (+1), and the user table is
                // refilled from LicenceManager.
                var usern = GetLastSelectedUserName(frm);
                LicenceManager.CacheUserLicenceAssigment(usern, LicencingUIHelper.GetUserLicenceAssigment(frm, usern));
                    if (GetModuleLicenceSelectedValue(itemEvent.CurrentForm, ref itemEvent) == "Y") {
                        LicenceManager.UpdateAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent), -1);
                    } else {
                        LicenceManager.UpdateAvailableLicenceCount(GetSelectedLicenceUid(itemEvent.CurrentForm, ref itemEvent), 1);
                    }
                var user_licences = LicenceManager.GetUserLicences(usern,
                                          LicenceManager.CompanyAssignedLicenceUid);
                    LicencingUIHelper.FillUserLicencesTable(itemEvent.CurrentForm, user_licences);
            }

            if (itemEvent.ItemUID == "grdLicType") //Module License grid
            {
                // Header clicks (row -1) are ignored.
                if (itemEvent.Row >= 0)
                {
                    itemEvent.CurrentForm.Freeze(true);
                    try
                    {
                        (itemEvent.CurrentForm.Items.Item("grdLicType").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);

                        // The row's LicenceUid from dtLicTypes is resolved to a module licence
                        // UID, and its details are filled in while the form is frozen.
                        LicencingUIHelper.SetModuleLicenceData(itemEvent.CurrentForm,
                                                                   LicenceManager.GetModuleLicenceUid(
                                                                       GetModuleLicenceType(itemEvent.CurrentForm,
                                                                                            itemEvent.Row)));
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
        }

        /// <summary>
        /// Calls ClearCache, the same call OnDataSelectionAfter makes after assigning a company
        /// licence.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            LicenceManager.ClearCache();
        }

        /// <summary>
        /// Returns true only for forms of type DORBEFEN_LicAssign, the type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_LicAssign";
        }

        /// <summary>
        /// The XML path is built from the folder of the running executable, not the working
        /// directory, so the layout file must sit under UI\Forms\Custom\Licencing beside it.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            string strExecutablePath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            formresizer = new FormResizeInfo(Path.Combine(strExecutablePath, @"UI\Forms\Custom\Licencing\DORBEFEN_LicenceAssignment.xml"));

        }
    }
}
