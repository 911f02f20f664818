/*
 * Routes SAP Business One menu clicks for the add-on to the right forms and maintenance jobs.
 * OnMenuClickBefore checks the licence for the clicked menu and runs a few cross-cutting checks
 * (menu 5890, the help entry, the change-log refresh on 4876). It then walks one long if/else
 * chain on the menu UID that opens forms through FormDispatcher or runs restore jobs, falling back
 * to a generic dispatch. RestoreChangeLog builds on GetUdoObjectsCodes and
 * GetDuplicatedULineNumsObjects. OnMenuClickAfter checks the licence again for the form that ended
 * up current, finishes forms the before handler started, and redoes the grid layout after menu
 * 8802. The static DisableUIControl and LogChangesRefreshStates and the licence-plate add flag
 * carry state between clicks and between the two handlers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.DynamicCosting.Common;
using CylaLia.ProcessForce.API.DynamicCosting.RollOver;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.ProcessForce.API.DynamicCosting.Synchronization;
using CylaLia.ProcessForce.Tools.Vendors;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    partial class ProcessForceMenuEventHandler : ApplicationContextMenuEvent
    {

        #region "Constructors"
        /// <summary>
        /// Runs once per handler instance, so the translated captions use the language active when
        /// the handler is created.
        /// </summary>
        public ProcessForceMenuEventHandler()
        {
            // Keys 0–23 come in four time groups (queue, setup, run, stock), each as account,
            // fixed overhead and variable overhead. Keys 12–23 repeat the same groups for the
            // variance accounts. For example, key 7 is the run-time fixed overhead account and key
            // 19 its variance counterpart.
            accountTitles = new Dictionary<int, string>()
            {
                { 0, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeAccount") },
                { 1, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadAccount") },
                { 2, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadAccount") },
                { 3, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeAccount") },
                { 4, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadAccount") },
                { 5, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadAccount") },
                { 6, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeAccount") },
                { 7, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadAccount") },
                { 8, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadAccount") },
                { 9, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeAccount") },
                { 10, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadAccount") },
                { 11, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadAccount") },
                { 12, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVarianceAccount") },
                { 13, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadVarianceAccount") },
                { 14, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadVarianceAccount") },
                { 15, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVarianceAccount") },
                { 16, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadVarianceAccount") },
                { 17, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadVarianceAccount") },
                { 18, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVarianceAccount") },
                { 19, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadVarianceAccount") },
                { 20, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadVarianceAccount") },
                { 21, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVarianceAccount") },
                { 22, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadVarianceAccount") },
                { 23, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadVarianceAccount") }
            };
        }

        #endregion

        #region "Fields"
        /// <summary>
        /// Static, so it is shared by every handler instance and every form. This file only ever
        /// sets it to true, on menu 5890 over an add-on form.
        /// </summary>
        internal static bool DisableUIControl = false;
        /// <summary>
        /// Keyed by form UniqueID. An entry is added with false on the first 4876 click on an
        /// add-on form in OK or view mode. A true value makes the next 4876 click reset it and
        /// activate 4876 again. Entries are never removed here, and the capacity of 1 is only a
        /// starting size.
        /// </summary>
        internal static Dictionary<string, bool> LogChangesRefreshStates = new Dictionary<string, bool>(1);

        internal class MenuIds
        {
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// The first three checks (5890, whtThsCtx, 4876) are separate ifs, so more than one could
        /// run for a click. The chain after them runs at most one branch. Empty branches, such as
        /// the *_FROM_ITEM_MASTER ones and DORBEFEN_75–77, end the chain so those UIDs never reach
        /// the generic dispatch at the bottom. Any early return skips everything after it. The
        /// BubbleEvent parameter is never read; cancelling is done through SetBubbleEvent(false).
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Nothing here catches an exception from this call, so a throw ends the handler before
            // any branch runs. OnMenuClickAfter catches the same call so it can close the form.
            PermissionsManager.ValidateLicence(menuEvent.MenuUID);

            // Only sets the flag; the click itself still runs, and later checks in this handler
            // still see it.
            if (menuEvent.MenuUID == "5890")
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                // A null active form or a form outside the DORBEFEN_ type prefix leaves the flag
                // unchanged.
                if (activeForm != null && activeForm.TypeEx.StartsWith("DORBEFEN_"))
                {
                    DisableUIControl = true;
                }
            }

            if (menuEvent.MenuUID == "whtThsCtx")
            {
                try
                {
                    // HelpConfigHandler is disposed in the finally block on every path. If
                    // Process.Start throws, the exception still leaves this handler, because there
                    // is no catch.
                    string helpFilePath = CylaLia.ProcessForce.Tools.HelpConfigHandler.HelpConfigHandler.GetHelpFilePath();
                    if (!string.IsNullOrEmpty(helpFilePath))
                    {
                        // Process.Start with a file path asks the shell to open it with its
                        // associated program.
                        Process.Start(helpFilePath);
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_HelpConfig_NoHelpAvailable");
                    }
                }
                finally
                {
                    CylaLia.ProcessForce.Tools.HelpConfigHandler.HelpConfigHandler.Dispose();
                }
            }

            #region Refreshing Log Changes Form
            // First click on an add-on form in OK or view mode: the UID is recorded and menu 1304
            // runs, and the click goes on. First click in update mode: the click is cancelled and
            // a message is shown, with no entry recorded, so the next click tries again. Other
            // modes do nothing. Later clicks only act when the stored flag is true.
            if (menuEvent.MenuUID == "4876")
            {
                // ActiveForm is read without a null check, so the UniqueID read below needs an
                // open form.
                Form f1 = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    string uid = f1.UniqueID;
                    string title = f1.Title;

                    if (f1.TypeEx.StartsWith("DORBEFEN_"))
                    {
                        if (!LogChangesRefreshStates.ContainsKey(uid))
                        {
                            if (f1.Mode == BoFormMode.fm_OK_MODE || f1.Mode == BoFormMode.fm_VIEW_MODE)
                            {
                                // Recording the key before activating 1304 means a nested 4876
                                // event raised during that activation finds the key and skips this
                                // block.
                                LogChangesRefreshStates.Add(uid, false);
                                try
                                {
                                    // The form stays frozen while 1304 runs, and the finally block
                                    // unfreezes it even if Activate throws.
                                    f1.Freeze(true);
                                    ConnectionHolder.Application.Menus.Item("1304").Activate();
                                }
                                finally
                                {
                                    f1.Freeze(false);
                                }
                            }
                            else if (f1.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                // Cancels SAP's own handling of 4876, so the log is not opened for
                                // a form with unsaved edits.
                                SetBubbleEvent(false);
                                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("LogChanges_FormIsInUpdateModeInformation", title),
                                                                        1,
                                                                        Translation.GetTranslatedMessage("OK"),
                                                                        "",
                                                                        "");
                            }
                        }
                        else
                        {
                            if (LogChangesRefreshStates[uid])
                            {
                                // Resetting to false before re-activating 4876 matters: the nested
                                // event enters this handler, finds false and does nothing, so
                                // there is no endless loop.
                                LogChangesRefreshStates[uid] = false;
                                ConnectionHolder.Application.Menus.Item("4876").Activate();
                            }
                        }
                    }
                    else
                    {
                        // Exits the whole handler, so for non-add-on forms the chain below (and
                        // its generic dispatch of "4876") is skipped. The finally block still
                        // releases f1.
                        return;
                    }
                }
                finally
                {
                    // Runs on every path, including the early return above.
                    Memory.ReleaseComObject(f1);
                }
            }
            #endregion "Refreshing Log Changes Form"

            // The if/else chain on MenuUID begins here; only its first matching branch runs.
            if (menuEvent.MenuUID == "DORBEFEN_Test_Rep")
            {
                ConnectionHolder.Application.ActivateMenuItem("5946");
            }

            else if (menuEvent.MenuUID.Equals("DORBEFEN_7"))
            {
                // menuEvent.CurrentForm is used as the form just loaded by LoadForm.
                // OnMenuClickAfter later calls InitializeForm for the same UID.
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
                Form activeForm = menuEvent.CurrentForm;
                activeForm.Freeze(true);
                activeForm.Settings.Enabled = true;
                // The cast uses "as", so an item "mtx_0" that is not a Matrix gives null and a
                // NullReferenceException on the next line.
                Matrix morDependency = activeForm.Items.Item("mtx_0").Specific as Matrix;
                morDependency.SelectionMode = BoMatrixSelect.ms_Auto;
                // The query replaces the contents of the form's "ManufacturingOrders" data table.
                DataTable source = activeForm.DataSources.DataTables.Item("ManufacturingOrders");
                StringBuilder queryBuilder = new StringBuilder();
                // Reads every row of @DORBEFEN_OMOR with no filter or ORDER BY, so the row order
                // is whatever the database returns.
                queryBuilder.Append("SELECT \"DocEntry\", \"U_ItemCode\", \"U_Description\", \"U_Warehouse\", \"U_Quantity\", \"U_Revision\" ");
                queryBuilder.Append("FROM \"@DORBEFEN_OMOR\"");
                source.ExecuteQuery(queryBuilder.ToString());
                Columns cols = morDependency.Columns;
                // Each matrix column, by its UID, is bound to one column of the data table. These
                // names must match the SELECT list above, or Bind fails.
                cols.Item("index").DataBind.Bind("ManufacturingOrders", "U_ItemCode");
                cols.Item("desc").DataBind.Bind("ManufacturingOrders", "U_Description");
                cols.Item("whs").DataBind.Bind("ManufacturingOrders", "U_Warehouse");
                cols.Item("qty").DataBind.Bind("ManufacturingOrders", "U_Quantity");
                cols.Item("rev").DataBind.Bind("ManufacturingOrders", "U_Revision");
                cols.Item("docEntry").DataBind.Bind("ManufacturingOrders", "DocEntry");
                // Copies the bound data table rows into the matrix. This must come after the
                // binds, or the columns stay empty.
                morDependency.LoadFromDataSource();
                // Unfreeze form
                activeForm.Freeze(false);
            }


            else if (menuEvent.MenuUID.Equals("DORBEFEN_2"))
            {
                // The plain branches like this one do the same as the final else, but without its
                // null check, so an unregistered UID here throws instead of being ignored.
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }

            else if (menuEvent.MenuUID.Equals("DORBEFEN_51"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_1"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_6"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_8"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_33"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_34"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_11"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_12"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_54")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_13"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_49"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_50"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_42"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_43"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_44"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_45"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_46"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_47"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_52"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_60"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_14"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_61"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_65")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_19"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_21"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_CCCT")
            {
                try
                {
                    // GetForm looks for instance 1 of the DORBEFEN_CostCategory form type. If one
                    // is found, the click is cancelled so a second copy does not open. Any
                    // exception from GetForm sends control to the catch, which is the only path
                    // that loads the form. A null return does neither.
                    var customCostCenterForm = ConnectionHolder.Application.Forms.GetForm("DORBEFEN_CostCategory", 1);
                    if (customCostCenterForm != null)
                    {
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                    FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
                }
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_22"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_23"))
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_24")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_25")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_26")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_27")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_29")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_30")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_ORAC")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_15"))
            {
                // Defaults to disabled. A missing AppSettings key makes ToString throw on null,
                // and a value bool.Parse rejects (for example "yes" or "1") throws
                // FormatException. Both are swallowed and leave enabled false. "True" or " false "
                // parse, since the check ignores case and surrounding spaces.
                bool enabled = false;
                try
                { enabled = bool.Parse(ConfigurationManager.AppSettings["EnableInitialDataCreatorForm"].ToString()); }
                catch (Exception) { }
                if (enabled)
                {
                    FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
                }
                else
                {
                    // The button caption "Ok" is passed as literal text, not through Translation.
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CannotLoadInitialDataCreatorFormError"),
                                                            1,
                                                            "Ok",
                                                            "",
                                                            "");
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_2_FROM_ITEM_MASTER")
            {
            }
            else if (menuEvent.MenuUID == "DORBEFEN_1_FROM_ITEM_MASTER")
            {
            }
            else if (menuEvent.MenuUID.Equals("1282"))
            {
                // ActiveForm is read without a null check. For any form other than the licence
                // plate form, the handler returns and SAP's own 1282 handling goes on.
                if (!ConnectionHolder.Application.Forms.ActiveForm.TypeEx.Equals("DORBEFEN_LicPlate"))
                {
                    return;
                }
                // OnMenuClickAfter reads this flag on 1282 to load a new licence plate header into
                // the form, then clears it.
                isAddButtonPressedOnLicensePlate = true;
            }
            else if (menuEvent.MenuUID == "DORBEFEN_70")
            {
                // Like the other plain branches, the form is loaded by its menu UID.
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_71")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_74")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_75" || menuEvent.MenuUID == "DORBEFEN_76" || menuEvent.MenuUID == "DORBEFEN_77")
            {
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestIDT")
            {
                // MessageBox returns the 1-based index of the button pressed, so 1 is "Yes". "No"
                // or closing the box returns without restoring.
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessStartMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") != 1)
                {
                    return;
                }
                // RestoreItemDetails catches its own errors and reports them, so nothing reaches
                // this handler from it.
                RestoreItemDetails();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestPVR")
            {
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("PreferredVendors_DoYouWantToRestore"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") != 1)
                {
                    return;
                }

                // Initialize must come before Restore on the same instance. No exception handling
                // here, so failures leave the handler.
                var synchronizer = new PreferredVendorSynchronizer("");
                synchronizer.Initialize();
                synchronizer.Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestRCL")
            {
                // Unlike RestIDT and RestPVR, there is no confirmation prompt before the calendars
                // are restored.
                var restorer = new CylaLia.ProcessForce.UI.Events.Helpers.ResourceCalendarRestorator();
                restorer.Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestBOMD")
            {
                // Runs with no prompt and no catch here, so any exception reaches the caller.
                CylaLia.ProcessForce.API.Documents._Bill_Of_Materials_.BillOfMaterials.Synchronization.BillOfMaterialsRestore.RestoreAllBoms(string.Empty);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestADB")
            {
                // Also runs without a prompt, with an empty string argument.
                CylaLia.ProcessForce.UI.Events.Helpers.RestoreAditionalBatchDetails.Restore("");
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestECL")
            {
                var restorer = new CylaLia.ProcessForce.UI.Events.Helpers.EmployeeCalendarRestorator();
                restorer.Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestROR")
            {
                // The three status messages tell the user how to configure the license server
                // connection. The branch stops without touching any data.
                if (DataLayer.GetLayerState("") != DataLayerState.Initialized)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                    return;
                }

                bool restored = false;
                try
                {
                    // ReadConfiguration has to run before IsItemRevaluationNeeded, which decides
                    // whether a restore is needed at all.
                    var revaluationRestorer = new ItemRevaluationRestorer();
                    revaluationRestorer.ReadConfiguration();
                    if (!revaluationRestorer.IsItemRevaluationNeeded())
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_ThereIsNoNeedToRunItemRevaluation");
                        // This return happens inside the try, so UpdateRollOverConfiguration below
                        // is skipped when no revaluation is needed.
                        return;
                    }

                    // A false result shows the error message and leaves the roll-over flag
                    // unchanged.
                    restored = revaluationRestorer.Restore();
                    if (restored)
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_FinishedSuccessfully");
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("ItemRevaluationRestorer_FinishedSuccessfully"), 1, "Ok", "", "");
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_FinishedWithError");
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("ItemRevaluationRestorer_Failed", ex.Message);
                    StatusBarTools.DisplayMessage("ItemRevaluationRestorer_PleaseFixTheProblemsWithDataAndTryToRunItOnceAgain");
                    ExceptionHandler.RegisterError(ex.Message, true);
                    // Returning here skips UpdateRollOverConfiguration after a failure.
                    return;
                }

                // Outside the try, so a failure of the configuration update is not caught by this
                // branch.
                if (restored)
                {
                    // Marks roll-over as finished only after a successful restore.
                    UpdateRollOverConfiguration();
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestITC")
            {
                // The DataLayer check is inside the try, so an exception from GetLayerState is
                // reported through the catch below.
                try
                {
                    if (DataLayer.GetLayerState("") != DataLayerState.Initialized)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                        return;
                    }

                    // Only "Yes" (button 1) runs the two steps. Item details are rebuilt first,
                    // and costing is synchronized after. RestoreItemDetails reports its own
                    // errors, so synchronization still runs after a failed rebuild.
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemCostingRestorationAskMsg"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                    {
                        RestoreItemDetails();
                        ItemCostingDbSynchronizer.SynchronizeCosting(string.Empty, "");
                    }
                    // Shown whether the user answered Yes or No.
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemCostingRebuilding_Finished"), 1, "Ok", "", "");
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuilding_FailureException", ex.Message);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestRCT")
            {
                // The inner catch registers and displays errors from the restoration. The outer
                // catch only sees exceptions thrown while the inner catch itself runs.
                try
                {
                    try
                    {
                        if (DataLayer.GetLayerState("") != DataLayerState.Initialized)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            return;
                        }

                        StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Started");
                        // TransactionChecker keeps one shared status that marks which costing
                        // engine is running, so two restorations from different connections do not
                        // overlap.
                        var transactionChecker = new TransactionChecker("");
                        bool statusSet = false;
                        try
                        {
                            // If a status is already recorded, it is taken over only when its
                            // connection id is empty or no longer alive. A live owner makes the
                            // branch report the engine name, host and connection id, then stop.
                            if (transactionChecker.GetStatus())
                            {
                                if (string.IsNullOrEmpty(transactionChecker.ConnectionId) || !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                                {
                                    transactionChecker.SetStatus(TransactionEngineType.ResourceCostingRestoration);
                                    statusSet = true;
                                }
                                else
                                {
                                    StatusBarTools.DisplayMessage("ResourceCostingRestoration_CannotStartAsThereAreAlreadyOpenedTransaction", transactionChecker.GetEngineName(), transactionChecker.ConnectionHostName, transactionChecker.ConnectionId);
                                    // statusSet is still false here, so the finally block does not
                                    // erase a status owned by another live connection.
                                    return;
                                }
                            }
                            else
                            {
                                // No status recorded: this run claims it.
                                transactionChecker.SetStatus(TransactionEngineType.ResourceCostingRestoration);
                                statusSet = true;
                            }

                            // Initialize has to come before Restore. Dispose runs in the finally
                            // block even when either of them throws.
                            var restorationManager = new ResourceCostingRestorationManager("");
                            try
                            {
                                restorationManager.Initialize();
                                restorationManager.Restore();
                            }
                            finally
                            {
                                restorationManager.Dispose();
                            }
                            StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Finished");
                        }
                        finally
                        {
                            // The status is erased only when this run set it, whether the
                            // restoration succeeded or threw.
                            if (statusSet)
                            {
                                transactionChecker.EraseStatus();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCostingRebuilding_Failure");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCostingRebuilding_FailureException", ex.Message);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_Departments")
            {
                try
                {
                    // Opens a new employee master data form and hides it in the finally block. The
                    // caught-all block below swallows any error with no message.
                    Form form = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee, "", "");

                    try
                    {
                        // Frozen while the combo is set and the binding is recorded; the finally
                        // block unfreezes and hides the form on every path after OpenForm
                        // succeeds.
                        form.Freeze(true);

                        #region Series
                        var items = form.Items;

                        var seriesItem = items.Item("45");
                        var seriesCombo = seriesItem.Specific as ComboBox;
                        try
                        {
                            // Selects the entry whose value is "-9" in combo item "45". The COM
                            // references are released in the finally block whether Select succeeds
                            // or not.
                            seriesCombo.Select("-9", BoSearchKey.psk_ByValue);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(seriesCombo);
                            Memory.ReleaseComObject(seriesItem);
                            Memory.ReleaseComObject(items);
                        }
                        #endregion

                        // The active form is read after OpenForm and compared with type "942";
                        // only then is a binding recorded.
                        Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                        string activeFormUID = activeForm.UniqueID;

                        if (activeForm.TypeEx == "942")
                        {
                            // The map is keyed by the active form's UniqueID. An existing key is
                            // overwritten with the new form's UniqueID, so each form keeps at most
                            // one binding.
                            if (CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(activeFormUID))
                            {
                                CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[activeFormUID] = form.UniqueID;
                            }
                            else
                            {
                                CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.Add(activeFormUID, form.UniqueID);
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The form stays open but hidden, so it can still be found through its
                        // UniqueID.
                        form.VisibleEx = false;
                    }
                }
                catch
                {

                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_Branches")
            {
                try
                {
                    // Same steps as the Departments branch, but with combo item "46", form type
                    // "943" and the branches binding map.
                    Form form = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee, "", "");

                    try
                    {
                        form.Freeze(true);

                        #region Series
                        var items = form.Items;

                        var seriesItem = items.Item("46");
                        var seriesCombo = seriesItem.Specific as ComboBox;
                        try
                        {
                            // Same "-9" value selection as in the Departments branch, on item
                            // "46".
                            seriesCombo.Select("-9", BoSearchKey.psk_ByValue);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(seriesCombo);
                            Memory.ReleaseComObject(seriesItem);
                            Memory.ReleaseComObject(items);
                        }
                        #endregion

                        Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                        string activeFormUID = activeForm.UniqueID;

                        if (activeForm.TypeEx == "943")
                        {
                            // Overwrites any earlier binding for this form UID, as in the
                            // Departments branch.
                            if (CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(activeFormUID))
                            {
                                CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeBranchesFormBindings[activeFormUID] = form.UniqueID;
                            }
                            else
                            {
                                CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeBranchesFormBindings.Add(activeFormUID, form.UniqueID);
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        form.VisibleEx = false;
                    }
                }
                catch
                {

                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_MORSched")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_SyncMor")
            {
                // The returned result carries the success flag. On failure, Register records the
                // details after the status message is shown.
                var result = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Synchronization.ProductionOrderSynchronizer.Synchronize();
                if (result.Success)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationSucess");
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationFail");
                    result.Register();
                }
            }

            else if (menuEvent.MenuUID == "DORBEFEN_RacaMORs")
            {
                // When set by the catch, this flag stops the finally block from showing the
                // "finished" message after a failure.
                bool preventFinishMessageBox = false;
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessStartMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                {
                    try
                    {
                        // Answering "No" skips this and shows no message.
                        CylaLia.ProcessForce.API.Queries.Query.CostingQueries.UpdateAccountCostingOnAllMORs();
                    }
                    catch (Exception ex)
                    {
                        preventFinishMessageBox = true;
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFailedMessage"), 1, "Ok", "", "");
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        // The error is logged but not added to the errors list, unlike the
                        // RegisterError calls in other branches.
                        ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                    }
                    finally
                    {
                        if (!preventFinishMessageBox)
                        {
                            ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFinishedMessage"), 1, "Ok", "", "");
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFinishedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                    }
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestCHL")
            {

                // Runs at once, with no confirmation prompt.
                RestoreChangeLog(menuEvent);
            }
            else if (AppEngineManagerUI.IsAEForm(menuEvent.MenuUID))
            {
                // This check comes after every fixed UID above, so those UIDs never reach
                // AppEngine. It also comes before DORBEFEN_HltChck, so that UID goes to AppEngine
                // if IsAEForm accepts it.
                AppEngineManagerUI.OpenForm(menuEvent.MenuUID);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_HltChck")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm();
            }
            else
            {
                // Dispatch may return null for a UID with no registered controller, such as SAP's
                // own menus. Nothing is done then, and SAP handles the click.
                var formController = FormDispatcher.Dispatch(menuEvent.MenuUID);
                if (formController != null)
                {
                    formController.LoadForm();
                }
            }
        }

        /// <summary>
        /// Calls the database procedure that renumbers child line IDs for each DocEntry of every
        /// DORBEFEN UDO. DocEntries listed as having duplicated line numbers are skipped. A failure on
        /// one DocEntry is ignored so the run can go on. The progress bar has one step per UDO plus
        /// one spare, so it never reaches its end.
        /// </summary>
        private void RestoreChangeLog(PMenuEvent menuEvent)
        {
            try
            {
                // Each tuple is (UDO code, header table name without the "@" prefix).
                var udoList = GetUdoObjectsCodes();
                // Maps a UDO code to the DocEntries that must be skipped.
                var duplicatedObjects = GetDuplicatedULineNumsObjects();

                QueryManager qm = new QueryManager();
                if (udoList.Count > 0)
                {
                    // Only runs when at least one UDO exists; with none, nothing is shown.
                    ProgressBarManager pb = new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_RestoreIDTPRogressBar"), udoList.Count + 1);
                    try
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessStarted"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

                        List<int> missingDocEntries = new List<int>();
                        foreach (var item in udoList)
                        {
                            // The list is reused for each UDO, so it is cleared before collecting
                            // that UDO's entries.
                            missingDocEntries.Clear();
                            // The table name has any double quotes doubled before it goes inside
                            // the quoted "@name" identifier.
                            qm.CommandText = string.Format("SELECT \"DocEntry\" FROM \"@{0}\"", item.Item2.Replace("\"", "\"\""));
                            using (var rec = qm.Execute())
                            {
                                for (int i = 0; i < rec.RecordCount; i++)
                                {
                                    // The skip list is looked up by UDO code (Item1), the same key
                                    // GetDuplicatedULineNumsObjects builds from its objectCode
                                    // column.
                                    if (duplicatedObjects.ContainsKey(item.Item1))
                                    {
                                        if (duplicatedObjects[item.Item1].Any(p => p == rec.Fields.Item("DocEntry").Value))
                                        {
                                            // MoveNext must run before continue, or the loop would
                                            // read the same row again.
                                            rec.MoveNext();
                                            continue;
                                        }
                                    }
                                    missingDocEntries.Add(rec.Fields.Item("DocEntry").Value);
                                    rec.MoveNext();
                                }
                            }
                            foreach (var docEntry in missingDocEntries)
                            {
                                string cmd;
                                // SQL Server uses EXEC; any other database type uses CALL with a
                                // quoted procedure name. For example, code DORBEFEN_X and entry 5
                                // give EXEC DORBEFEN_UpdateUDOChildLineId 'DORBEFEN_X',5.
                                if (ConnectionHolder.DbType == DatabaseType.SQLServer)
                                {
                                    // Single quotes in the code are doubled for the string
                                    // literal. The DocEntry is an int, so it is written without
                                    // quotes.
                                    cmd = String.Format("EXEC DORBEFEN_UpdateUDOChildLineId '{0}',{1}", item.Item1.Replace("'", "''"), docEntry);
                                }
                                else
                                {
                                    cmd = String.Format("CALL \"DORBEFEN_UpdateUDOChildLineId\" ('{0}', {1});", item.Item1.Replace("'", "''"), docEntry);
                                }
                                qm.CommandText = cmd;
                                try
                                {
                                    // The returned record set is disposed at once, because only
                                    // the procedure's side effect matters.
                                    using (var rec = qm.Execute()) ;
                                }
                                catch
                                {
                                }
                            }
                            // Advances once per UDO, after all of its DocEntries have been
                            // processed.
                            pb.NextPosition();
                        }
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_RestoreChangeLogRogressBarFinished"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                    }
                    finally
                    {
                        // Stops and disposes the bar on success and on failure.
                        pb.Stop();
                        pb.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as the two lookup queries or
                // creating the progress bar.
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns (Code, TableName) for each UDO whose code starts with DORBEFEN, in the order the
        /// database returns them, or an empty list when there are none.
        /// </summary>
        private List<Tuple<string, string>> GetUdoObjectsCodes()
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();

            QueryManager qm = new QueryManager();
            // In LIKE, "_" would match any single character, but this pattern has only the
            // trailing "%", so it matches any code that begins with DORBEFEN.
            qm.CommandText = "SELECT \"Code\", \"TableName\" FROM \"OUDO\" WHERE \"Code\" LIKE 'DORBEFEN%'";
            using (var rec = qm.Execute())
            {
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    result.Add(new Tuple<string, string>(rec.Fields.Item("Code").Value, rec.Fields.Item("TableName").Value));
                    rec.MoveNext();
                }
            }
            return result;
        }

        /// <summary>
        /// Merges the rows of two queries into one map from UDO code to DocEntries, skipping rows
        /// with DocEntry 0 or less or with an empty code.
        /// </summary>
        private Dictionary<string, List<int>> GetDuplicatedULineNumsObjects()
        {
            Dictionary<string, List<int>> result = new Dictionary<string, List<int>>();
            QueryManager qm = new QueryManager();

            // Both loops reuse these two variables, which are overwritten on every row.
            int tempDocEntry = 0;
            string objectcode = String.Empty;

            qm.CommandText = SystemQueries.GetDuplicatedULineNumsObj();
            using (var rec = qm.Execute())
            {
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    tempDocEntry = rec.Fields.Item("docEntry").Value;
                    objectcode = rec.Fields.Item("objectCode").Value;

                    // A row with DocEntry 0 or an empty objectCode is skipped but still advanced
                    // past by MoveNext.
                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(objectcode))
                    {
                        if (result.ContainsKey(objectcode))
                        {
                            // The first query adds each DocEntry once. For example, rows
                            // (DORBEFEN_A, 5) twice give [5].
                            if (!result[objectcode].Any(p => p == tempDocEntry))
                            {
                                result[objectcode].Add(tempDocEntry);
                            }
                        }
                        else
                        {
                            result.Add(objectcode, new List<int> { tempDocEntry });
                        }
                    }
                    rec.MoveNext();
                }
            }
            // The second query's rows are added without a duplicate check, so the earlier [5] can
            // become [5, 5]. The Any lookup in RestoreChangeLog gives the same answer either way.
            qm.CommandText = SystemQueries.GetDuplicatedULineNumsLogs();
            using (var rec = qm.Execute())
            {
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    tempDocEntry = rec.Fields.Item("docEntry").Value;
                    objectcode = rec.Fields.Item("objectCode").Value;

                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(objectcode))
                    {
                        if (result.ContainsKey(objectcode))
                        {
                            result[objectcode].Add(tempDocEntry);
                        }
                        else
                        {
                            result.Add(objectcode, new List<int> { tempDocEntry });
                        }
                    }
                    rec.MoveNext();
                }
            }


            return result;
        }
        #region "UpdateRollOverConfiguration"
        private void UpdateRollOverConfiguration()
        {
            // On SQL Server, N'Y' is a Unicode string literal. Other databases get the lowercase
            // prefix, giving n'Y'.
            string valueStr = ConnectionHolder.DbType == DatabaseType.SQLServer ? "N" : "n";
            string query = string.Format("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_ROFinished\" = {0}'Y'", valueStr);

            // Uses a DI API Recordset rather than QueryManager. The finally block releases the COM
            // object whether or not DoQuery throws.
            Recordset rc = ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                rc.DoQuery(query);
            }
            finally
            {
                Memory.ReleaseComObject(rc);
            }
        }
        #endregion
        /// <summary>
        /// Item throws when the user data source does not exist, and the catch adds it (MaxiForm of
        /// length 10, MaxGridUDS of length 40). It is called before the 8802 branch writes
        /// MaxGridUDS, so those Item calls find both sources.
        /// </summary>
        private static void CheckAndAddResizeUDS(Form frm)
        {
            try { frm.DataSources.UserDataSources.Item("MaxiForm"); }
            catch { frm.DataSources.UserDataSources.Add("MaxiForm", BoDataType.dt_SHORT_TEXT, 10); }
            try { frm.DataSources.UserDataSources.Item("MaxGridUDS"); }
            catch { frm.DataSources.UserDataSources.Add("MaxGridUDS", BoDataType.dt_SHORT_TEXT, 40); }
        }

        /// <summary>
        /// The licence is checked first for the current form's menu, then one of the DORBEFEN_7,
        /// 1282 or fallback branches runs, and last the separate 8802 block.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.CurrentForm != null)
            {
                // An empty menu id means the form type is not tied to a licensed menu, and the
                // check is skipped.
                string validateFormMenuId = PermissionsManager.GetMenuIdFromFormTypeEx(menuEvent.CurrentForm.TypeEx);

                if (!string.IsNullOrEmpty(validateFormMenuId))
                {
                    try
                    {
                        PermissionsManager.ValidateLicence(validateFormMenuId);
                    }
                    catch (Exception ex)
                    {
                        // The form is closed before rethrowing. The new exception keeps only the
                        // message; the original type and stack trace are lost.
                        menuEvent.CurrentForm.Close();
                        throw new Exception(ex.Message);
                    }
                }
            }

            #region Storing Resources
            if (menuEvent.MenuUID.Equals("DORBEFEN_7"))
            {
                // Runs after the before handler has loaded the form and filled its matrix.
                FormDispatcher.Dispatch(menuEvent.MenuUID).InitializeForm(GetApplication().Forms.ActiveForm);
            }
            else if (menuEvent.MenuUID.Equals("1282"))
            {
                if (isAddButtonPressedOnLicensePlate == true)
                {
                    // The new licence plate object is loaded into the form's "header" only,
                    // replacing whatever SAP put there for a new record.
                    UIUDOBean licensePlateUdo = UdoFactoryClass.CreateDocument(ObjectTypes.LicencePlate) as CylaLia.ProcessForce.API.Documents.LicencePlate.ILicencePlate as UIUDOBean;
                    licensePlateUdo.LoadToForm(menuEvent.CurrentForm, new string[] { "header" });
                    // Cleared so a later 1282 on another form does not reload a licence plate.
                    isAddButtonPressedOnLicensePlate = false;
                }
                else if (menuEvent.CurrentForm.TypeEx == "DORBEFEN_ORAC")
                {
                    #region "Update Grid Resources Accounting"

                    // On the add (1282) menu for the resources accounting form, the "rscAcct" grid
                    // is rebuilt with one row per account and its title.
                    ResourceAccountingTitles combos = new ResourceAccountingTitles();

                    Form frmMOR = menuEvent.CurrentForm;

                    frmMOR.Freeze(true);
                    try
                    {
                        Grid grid = frmMOR.Items.Item("rscAcct").Specific as Grid;

                        var accounts = UdoFactoryClass.CreateDocument(ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                        // Reflection is used only for the count of matching properties, so their
                        // order does not matter.
                        PropertyInfo[] propInfos = accounts.Accounts.GetType().GetProperties();
                        // For example, 26 public U_ properties including U_Title and U_LineNum
                        // give 24 rows, and rows 0–23 get titles from GetTitle(0) to GetTitle(23).
                        int accountsCount = GetAccountsCount(propInfos);

                        DataTable dt = grid.DataTable;
                        // Clearing first and then adding accountsCount empty rows means the grid
                        // ends with exactly that many rows, whatever it held before.
                        dt.Rows.Clear();
                        dt.Rows.Add(accountsCount);

                        for (int i = 0; i < accountsCount; i++)
                        {
                            dt.SetValue("title", i, combos.GetTitle(i));
                        }
                    }
                    finally
                    {
                        // Unfreezes the form even when an item lookup or SetValue throws.
                        frmMOR.Freeze(false);
                    }

                    #endregion
                }
            }
            #endregion
            else
            {
                try
                {
                    // For any other UID, the overhead type form gets its translated title. Errors
                    // such as having no active form are swallowed.
                    Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

                    if (activeForm.TypeEx == "DORBEFEN_OverheadType")
                    {
                        activeForm.Title = Translation.GetTranslatedMessage("DORBEFEN_OverheadTypesForm_Title");
                    }
                }
                catch { }
            }

            #region "On Gerneric Grid Double Click"

            // Menu 8802 is handled after the branches above, whatever UID they matched.
            if (menuEvent.MenuUID == "8802")
            {
                Form activeForm = menuEvent.CurrentForm;
                //form needs to be in ui manager;
                if (ItemEventRegister.GetProperEvent(activeForm.TypeEx) != null)
                {
                    // Returns the UID of an item that fills the form's client area, or an empty
                    // string.
                    var uid = ReturnItemUIDIfIsMaximized(activeForm);

                    // Makes sure both user data sources exist before the Item calls below.
                    CheckAndAddResizeUDS(activeForm);

                    // Written on every 8802 click, even when uid is empty.
                    activeForm.DataSources.UserDataSources.Item("MaxGridUDS").Value = uid;
                    //form was maximized before, but we didnt double click on grid
                    if (string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(activeForm.DataSources.UserDataSources.Item("MaxiForm").Value))
                    {
                        // Cleared before the state change, so the next click without a maximized
                        // grid skips this block.
                        activeForm.DataSources.UserDataSources.Item("MaxiForm").Value = string.Empty;
                        try
                        {
                            activeForm.Freeze(true);
                            //form is now in maximized state so we go back to restored
                            if (activeForm.State == BoFormStateEnum.fs_Maximized)
                            {
                                // Switching state twice makes the form lay out its items again
                                // while ending in the same state.
                                activeForm.State = BoFormStateEnum.fs_Restore;
                                activeForm.State = BoFormStateEnum.fs_Maximized;
                            }
                            //form was not maximized so we max it and unmax it so we will get proper size of grid
                            else
                            {
                                activeForm.State = BoFormStateEnum.fs_Maximized;
                                activeForm.State = BoFormStateEnum.fs_Restore;
                            }
                        }
                        finally
                        {
                            activeForm.Freeze(false);
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Counts property names that start with "U_", other than U_Title and U_LineNum. For
        /// example, Code, U_Title, U_LineNum and U_RunTimeAccount give 1, and an empty array gives
        /// 0.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int accountsCount = 0;

            foreach (var prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_")
                    && !prop.Name.Equals("U_Title")
                    && !prop.Name.Equals("U_LineNum"))
                {
                    accountsCount++;
                }
            }
            return accountsCount;
        }

        #region Restore Item Details

        /// <summary>
        /// Clears the old item details tables, adds one ItemDetails object per item from
        /// GetItemsToRestoreItemDetails, then runs four bulk updates. All errors end in the catch
        /// at the bottom, which shows a message box and a status message and logs the error.
        /// </summary>
        private void RestoreItemDetails()
        {
            bool correctData = true;
            int inserted = 0;
            try
            {
                // Covers @DORBEFEN_IDT1 through @DORBEFEN_IDT13. A failure on one table is ignored
                // and the next is still cleared.
                for (int i = 1; i <= 13; i++)
                {
                    try
                    {
                        SystemQueries.RestoreItemDetailsRemoveOldData("", string.Concat("@DORBEFEN_IDT", i));
                    }
                    catch { }
                }
                try
                {
                    // The header table is cleared after the child tables, and its failure is also
                    // ignored.
                    SystemQueries.RestoreItemDetailsRemoveOldData("", "@DORBEFEN_OIDT");
                }
                catch { }

                // The record set is disposed when the block ends, after the progress bar's finally
                // block has run.
                using (CTRecordset rec = SystemQueries.GetItemsToRestoreItemDetails())
                {
                    // The bar has one step per item plus one, so it never reaches its end.
                    ProgressBarManager pb = new ProgressBarManager(ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_RestoreIDTPRogressBar"), rec.RecordCount + 1);

                    try
                    {
                        int recordCount = rec.RecordCount;
                        if (recordCount == 0)
                        {
                            // With no items, the loop is skipped, but the four updates and the
                            // finished message below still run.
                            correctData = false;
                        }
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessStarted", recordCount), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);

                        if (correctData)
                        {
                            for (int i = 0; i < rec.RecordCount; i++)
                            {
                                var itemDetails = UdoFactoryClass.CreateDocument(ObjectTypes.ItemDetails);
                                var itemDetailsBean = itemDetails as API.Documents.ItemDetails.IItemDetails;

                                // The item code is taken from the first column of the record set.
                                itemDetailsBean.U_ItemCode = rec.Fields.Item(0).Value;

                                (itemDetails as IUDOBean).Add();
                                inserted++;

                                // Runs on i = 0, 15, 30 and so on. With 40 items, the text shows
                                // 1/40, 16/40 and 31/40.
                                if (i % 15 == 0)
                                {
                                    // Clears pending timer window messages from the client's
                                    // queue.
                                    ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                                    pb.SetText(string.Format("{0}/{1}", i + 1, recordCount));
                                }
                                rec.MoveNext();
                                pb.NextPosition();
                            }
                        }
                        // These run after the loop in every case, including zero items, each with
                        // an empty first argument.
                        ItemDetailsQueries.UpdateItemDetailsRestoreHeader(string.Empty);
                        ItemDetailsQueries.UpdateInventoryLines(string.Empty, null);
                        ItemDetailsQueries.UpdatePlanningData(string.Empty);
                        ItemDetailsQueries.UpdateItemRevisionObjectTable(string.Empty, null);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinished"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        if (!correctData)
                            return;

                    }
                    finally
                    {
                        // Stops and disposes the bar on every path, including the early return and
                        // exceptions.
                        pb.Stop();
                        pb.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedMessage"), 1, "Ok", "", "");
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
            }
        }
        #endregion


        /// <summary>
        /// Finds an item whose height and width equal the form's client height and width, comparing
        /// the attribute strings exactly. For example, client 800×600 and a grid at width 800,
        /// height 600 give that grid's uid. With several matches the last wins; with none the
        /// result is empty.
        /// </summary>
        private string ReturnItemUIDIfIsMaximized(Form frm)
        {
            // GetAsXML returns the whole form definition, which is parsed here to read item sizes.
            var xmlDoc = System.Xml.Linq.XDocument.Parse(frm.GetAsXML());
            //http://stackoverflow.com/questions/11015589/using-linq-to-parse-xml-in-c-sharp
            var itemElement = from c in xmlDoc.Element("Application").Element("forms").Element("action").Element("form").Element("items").Element("action").Elements("item")
                              select c;

            string uid = "";
            // If any element on this path is missing, Element returns null and the next access
            // throws NullReferenceException.
            var formElement = xmlDoc.Element("Application").Element("forms").Element("action").Element("form");
            // client_width and client_height are the sizes of the inner area, so an item that
            // fills it counts as maximized.
            string formWidth = formElement.Attribute("client_width").Value;
            string formHeight = formElement.Attribute("client_height").Value;
            foreach (var item in itemElement)
            {
                string itemHeight = item.Attribute("height").Value;
                string itemWidth = item.Attribute("width").Value;
                // Matching compares text, so "800" and "800.0" would not be treated as equal.
                if (itemHeight == formHeight && itemWidth == formWidth)
                {
                    uid = item.Attribute("uid").Value;
                }
            }
            return uid;
        }

        #endregion
    }
}
