/*
 * Handles menu clicks for the add-on inside the SAP Business One client. OnMenuClickBefore
 * validates the licence for the clicked menu and then branches on its menu ID, opening add-on
 * forms through FormDispatcher or running restoration and synchronization jobs. OnMenuClickAfter
 * re-checks the licence for the form that appeared and finishes work that the before-handler set
 * up. The static fields DisableUIControl and LogChangesRefreshStates keep state across clicks and
 * across handler instances. The license-plate add flow needs both handlers in order: the
 * before-handler raises isAddButtonPressedOnLicensePlate, and the after-handler consumes and
 * clears it. Private helpers do the restoration work for change-log line IDs and item details, and
 * find the item that fills a resized form.
 */
namespace CylaLia.ProcessForce.UI.Events.Global
{
    #region Using

    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Licencing;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.ProgressBars;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.UIInitializator;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
    using CylaLia.ProcessForce.API.Documents.ItemDetails;
    using CylaLia.ProcessForce.API.Documents.LicencePlate;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Synchronization;
    using CylaLia.ProcessForce.API.Documents._Bill_Of_Materials_.BillOfMaterials.Synchronization;
    using CylaLia.ProcessForce.API.DynamicCosting.Common;
    using CylaLia.ProcessForce.API.DynamicCosting.RollOver;
    using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
    using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
    using CylaLia.ProcessForce.API.Queries.Query;
    using CylaLia.ProcessForce.API.Tools.AppEngine;
    using CylaLia.ProcessForce.Tools.HelpConfigHandler;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
    using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
    using CylaLia.ProcessForce.Tools.Vendors;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    #endregion Using

    [EnableEvent]
    internal partial class ProcessForceMenuEventHandler : ApplicationContextMenuEvent
    {
        #region Properties

        /// <summary>
        /// Each handler instance builds its own caption table when it is constructed, so the
        /// captions follow the UI language that is active at that moment.
        /// </summary>
        public ProcessForceMenuEventHandler()
        {
            // Maps row positions 0 to 23 to translated account captions. The keys run in groups of
            // three (base, fixed overhead, variable overhead) across queue, setup, run and stock
            // time, and the variance accounts start at key 12. For example, key 4 gives the
            // setup-time fixed-overhead caption and key 16 gives its variance counterpart.
            this.accountTitles = new Dictionary<int, string>
            {
                {0, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeAccount") },
                {1, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadAccount")},
                {2, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadAccount") },
                {3, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeAccount")},
                {4, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadAccount")},
                {5, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadAccount")},
                {6, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeAccount")},
                {7, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadAccount")},
                {8, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadAccount")},
                {9, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeAccount")},
                {10, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadAccount")},
                {11, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadAccount")},
                {12, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVarianceAccount")},
                {13, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeFixedOverheadVarianceAccount")},
                {14, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_QueueTimeVariableOverheadVarianceAccount") },
                {15, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVarianceAccount")},
                {16, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeFixedOverheadVarianceAccount")},
                {17, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_SetupTimeVariableOverheadVarianceAccount")},
                {18, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVarianceAccount")},
                {19, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeFixedOverheadVarianceAccount")},
                {20, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_RunTimeVariableOverheadVarianceAccount")},
                {21, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVarianceAccount")},
                {22, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeFixedOverheadVarianceAccount")},
                {23, Translation.GetTranslatedMessage("DORBEFEN_RscAcct_StockTimeVariableOverheadVarianceAccount")}
            };
        }

        /// <summary>
        /// Static flag raised in OnMenuClickBefore when menu 5890 is clicked while an add-on form
        /// (TypeEx starting with DORBEFEN_) is active. It is shared by every handler instance.
        /// </summary>
        private static bool DisableUIControl = false;

        /// <summary>
        /// Per-form state for the change-log refresh menu 4876, keyed by form UniqueID. A missing
        /// key means the form has not yet been refreshed through this path. A stored true makes the
        /// next 4876 click re-run the refresh once and reset the value to false.
        /// </summary>
        private static Dictionary<string, bool> LogChangesRefreshStates = new Dictionary<string, bool>(1);

        internal class MenuIds
        {
            public MenuIds()
            {
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Runs before the client acts on a menu click. The licence check comes first for every
        /// menu ID, then the independent if blocks for 5890, the help entry and 4876. After that,
        /// exactly one branch of the long else-if chain is chosen by menu ID, and unknown IDs fall
        /// through to the dispatcher at the end.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            CylaLia.Core.Licencing.PermissionsManager.ValidateLicence(menuEvent.MenuUID);
            // Menu 5890 only flips the static DisableUIControl flag here, and only when the active
            // form is one of the add-on's own forms; for built-in forms the flag keeps its
            // previous value.
            if (menuEvent.MenuUID == "5890")
            {
                var selectedForm = ConnectionHolder.Application.Forms.ActiveForm;
                if (selectedForm != null && selectedForm.TypeEx.StartsWith("DORBEFEN_"))
                {
                    DisableUIControl = true;
                }
            }

            if (menuEvent.MenuUID == "whtThsCtx")
            {
                try
                {
                    // The help path comes from HelpConfigHandler, and an empty or null path shows
                    // a status-bar notice instead of starting a process. Process.Start hands the
                    // path to the shell, so the file opens in the application registered for its
                    // type.
                    var filePath = HelpConfigHandler.GetHelpFilePath();
                    if (!String.IsNullOrEmpty(filePath))
                    {
                        System.Diagnostics.Process.Start(filePath);
                    }
                    else
                        StatusBarTools.DisplayMessage("DORBEFEN_HelpConfig_NoHelpAvailable");
                }
                finally
                {
                    // Dispose runs whether or not the help lookup or Process.Start throws, so the
                    // handler's resources are released on every path through this branch.
                    HelpConfigHandler.Dispose();
                }
            }
            if (menuEvent.MenuUID == "4876") //LogChanges Refresh
            {
                // The active form is a COM object, and the outer finally releases it once this
                // branch ends, including when the mode checks throw.
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    var uid = activeForm.UniqueID;
                    var formName = activeForm.Title;
                    // Only add-on forms take part; a built-in form is left to the client's own
                    // refresh.
                    if (activeForm.TypeEx.StartsWith("DORBEFEN_"))
                    {
                        // For a first refresh of this form, only OK mode does anything. Trace for
                        // a form with UniqueID F1 in OK mode: F1 is recorded as false, the form is
                        // frozen, and moving to the next record (1289) and back (1288) reloads the
                        // current record before the client's own refresh runs.
                        if (!LogChangesRefreshStates.ContainsKey(uid))
                        {
                            if (activeForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                LogChangesRefreshStates.Add(uid, false);
                                try
                                {
                                    // Freezing keeps the two record moves from being painted. The
                                    // finally unfreezes the form even if a navigation menu throws,
                                    // because a form left frozen stops redrawing.
                                    activeForm.Freeze(true);
                                    ConnectionHolder.Application.Menus.Item("1289").Activate(); //Next record
                                    ConnectionHolder.Application.Menus.Item("1288").Activate(); //Prev record
                                }
                                finally
                                {
                                    activeForm.Freeze(false);
                                }
                            }
                            else if (activeForm.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                // In update mode the click is cancelled and the user is told why.
                                // No state is stored, so the next click on this form is again
                                // treated as a first refresh.
                                base.SetBubbleEvent(false);
                                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("LogChanges_FormIsInUpdateModeInformation", formName), 1, Translation.GetTranslatedMessage("OK"));
                            }
                        }
                        else
                        {
                            // Once the form is known, a stored true means one more refresh is
                            // wanted. Resetting the value to false before activating 4876 matters:
                            // the activation re-enters this handler, finds false and does nothing,
                            // so the re-entry cannot loop.
                            if (LogChangesRefreshStates[uid])
                            {
                                LogChangesRefreshStates[uid] = false;
                                ConnectionHolder.Application.Menus.Item("4876").Activate(); //Refresh Changelog
                            }
                        }
                    }
                }
                finally
                {
                    activeForm.ReleaseComObject();
                }
            }

            if (menuEvent.MenuUID == "DORBEFEN_Test_Rep")
            {
                // Only activates menu 5946; no form is loaded for this menu ID.
                ConnectionHolder.Application.ActivateMenuItem("5946"); //toggle designe mode
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_7"))
            {
                //01KnowledgeCenter
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);

                // CurrentForm is read after LoadForm so that it refers to the form just opened.
                // The form stays frozen while the data table is filled and the columns are bound,
                // and it is unfrozen after the matrix has loaded its rows.
                var frm = menuEvent.CurrentForm;

                frm.Freeze(true);

                frm.Settings.Enabled = true;
                // The cast expects item mtx_0 on the loaded form to be a matrix, and auto
                // selection mode lets the user select its rows.
                var matrix = frm.Items.Item("mtx_0").Specific as SAPbouiCOM.Matrix;
                matrix.SelectionMode = BoMatrixSelect.ms_Auto;

                ((SAPbouiCOM.DataTable)frm.DataSources.DataTables.Item("ManufacturingOrders")).ExecuteQuery(
                     "SELECT \"DocEntry\", \"U_ItemCode\", \"U_Description\", \"U_Warehouse\", \"U_Quantity\", \"U_Revision\" "
                    + "FROM \"@DORBEFEN_OMOR\"");

                // Each matrix column is bound to one column of the ManufacturingOrders data table
                // filled just above. LoadFromDataSource then copies the table's current rows into
                // the matrix, so the query has to run before it. The query has no WHERE clause, so
                // every row of @DORBEFEN_OMOR is listed.
                var columns = matrix.Columns;
                columns.Item("index").DataBind.Bind("ManufacturingOrders", "U_ItemCode");
                columns.Item("desc").DataBind.Bind("ManufacturingOrders", "U_Description");
                columns.Item("whs").DataBind.Bind("ManufacturingOrders", "U_Warehouse");
                columns.Item("qty").DataBind.Bind("ManufacturingOrders", "U_Quantity");
                columns.Item("rev").DataBind.Bind("ManufacturingOrders", "U_Revision");
                columns.Item("docEntry").DataBind.Bind("ManufacturingOrders", "DocEntry");
                matrix.LoadFromDataSource();
                frm.Freeze(false);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_2"))//05SetupWizard
            {
                // Like most branches below, this one only asks FormDispatcher for the handler
                // registered under the menu ID and calls LoadForm(null) on it. These explicit
                // branches call LoadForm directly on the result, whereas the final else uses ?.
                // and tolerates IDs with no registered handler.
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_1"))//04InitialDataCreator
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_6"))//16DataMigration
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_8"))//30OperationsScheduler
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_33"))//40DMSSourceFile
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_34"))//41DMSSourceVersion
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_11"))//72Factories
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_12"))//71Shops
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_54")//75Areas
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_13"))//73ResourcePools
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_49"))//62Projects
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_50"))//63Phases
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_51"))//64Activities
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_52"))//65Tasks
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_60"))//82ManufacturingOrderStatuses
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_14"))//31Capacities
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_42"))//26ResourceCalendarDefinition
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_43"))//27EmployeeCalendarDefinition
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_44"))//28GroupCalendarDefinition
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_45"))//80RoutingWorkflowToken
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_46"))//85WorkstationStatus
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_47"))//20WorkstationStatusCodes
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_61"))//83MORLogs
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_65")// "OperatorLocationCreator"
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_19"))//34WIPAccountingDefinition
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_21"))//36WIPAccountingTransactionListPosting
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_CCCT")//47CostCategory
            {
                try
                {
                    // GetForm throws when no form of that type and count is open, so the catch is
                    // the path that loads the form. When the form is already open, the click is
                    // cancelled instead of dispatching another load.
                    var frm = ConnectionHolder.Application.Forms.GetForm("DORBEFEN_CostCategory", 1);
                    if (!(frm == null))
                        base.SetBubbleEvent(false);
                }
                catch (Exception)
                {
                    FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
                }
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_22"))//37OverheadRate
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_23"))//38OverheadAllocationBasis
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_24") //29ShiftsCalendarDefinition
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_25")//DORBEFEN_ResAcctSubs
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_26")//DORBEFEN_ResourceAccounting
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_27")//DORBEFEN_ActivityCostLock
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_29")//DORBEFEN_ItemCostLock
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_30")//39OverheadType
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_ORAC")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_15"))//33InitialDataCreatorLicence
            {
                // allow stays false unless the EnableInitialDataCreatorForm app setting parses as
                // a boolean. A missing key throws on ToString, and text such as "1" or "yes" fails
                // Boolean.Parse; both are swallowed. So "true" opens the form, while "1" or no
                // setting shows the error message box.
                bool allow = false;
                try
                {
                    allow = Boolean.Parse(ConfigurationManager.AppSettings["EnableInitialDataCreatorForm"].ToString());
                }
                catch (Exception)
                { }

                if (allow)
                {
                    FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
                }
                else
                {
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CannotLoadInitialDataCreatorFormError"), 1, "Ok", "", "");
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_2_FROM_ITEM_MASTER")
            {
            }
            else if (menuEvent.MenuUID == "DORBEFEN_1_FROM_ITEM_MASTER")
            {
            }
            else if (menuEvent.MenuUID.Equals("1282"))//10LicensePlateCreation
            {
                // Menu 1282 is the add-record command for whichever form is active. Only the
                // license-plate form is handled; for any other form the method returns here. The
                // flag set below is read and cleared in OnMenuClickAfter, which then loads header
                // values into the license-plate form.
                var frm = ConnectionHolder.Application.Forms.ActiveForm;

                if (!frm.TypeEx.Equals("DORBEFEN_LicPlate"))
                    return;

                //we need to skip loading data if we add new license plate because IFilter nor IFilter3 is not present in filtered events :/
                isAddButtonPressedOnLicensePlate = true;
            }
            else if (menuEvent.MenuUID == "DORBEFEN_70")//64TaskLabourAssociation
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_71")//65TaskMachineAssociation
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_74")//DORBEFEN_ResourceScalingDefinition
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_75" || menuEvent.MenuUID == "DORBEFEN_76" || menuEvent.MenuUID == "DORBEFEN_77")//DORBEFEN_PreportsCustom
            {
                //Bin Batch Balances not implemented
                //Stock Inventory TrackingLegacy not implemented
                //Stock Inventory Slips not implemented
                return;
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestIDT")//DORBEFEN_RestIDT
            {
                // RestoreItemDetails asks for confirmation and does all of its own reporting;
                // nothing is returned to this handler.
                RestoreItemDetails();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestPVR")
            {
                // MessageBox returns the 1-based index of the pressed button, so 1 means Yes.
                // Pressing No leaves the preferred vendors untouched and returns before the
                // synchronizer is created.
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("PreferredVendors_DoYouWantToRestore"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") != 1)
                {
                    return;
                }
                PreferredVendorSynchronizer vendorSynchronizer = new PreferredVendorSynchronizer("");
                vendorSynchronizer.Initialize();
                vendorSynchronizer.Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestRCL")//DORBEFEN_RestRCL
            {
                // This restoration and the next three run straight away, with no confirmation
                // prompt and no status message from this handler.
                new ResourceCalendarRestorator().Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestBOMD")//DORBEFEN_RestBOMD
            {
                BillOfMaterialsRestore.RestoreAllBoms(string.Empty);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestADB")//DORBEFEN_RestADB
            {
                RestoreAditionalBatchDetails.Restore(string.Empty);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestECL")//DORBEFEN_RestECL
            {
                new EmployeeCalendarRestorator().Restore();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestROR") //Migration Assistant (Restoration of Documents)
            {
                // The revaluation restore is refused unless the data layer is initialized; the
                // three status-bar errors explain the license-server configuration it depends on.
                if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != DataLayerState.Initialized)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                    return;
                }

                // The roll-over configuration at the end is updated only when Restore reports
                // success. The early return when no revaluation is needed, the catch and a false
                // result all leave before that update.
                var operationCompletedSuccessfully = false;
                try
                {
                    // IsItemRevaluationNeeded is asked only after ReadConfiguration has run on the
                    // same instance; when it answers false, only an informational message is
                    // shown.
                    var itemRevaluationRestorer = new ItemRevaluationRestorer();
                    itemRevaluationRestorer.ReadConfiguration();

                    if (!itemRevaluationRestorer.IsItemRevaluationNeeded())
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_ThereIsNoNeedToRunItemRevaluation");
                        return;
                    }

                    operationCompletedSuccessfully = itemRevaluationRestorer.Restore();
                    if (operationCompletedSuccessfully)
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_FinishedSuccessfully");
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("ItemRevaluationRestorer_FinishedSuccessfully"), 1, "Ok");
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("ItemRevaluationRestorer_FinishedWithError");
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("ItemRevaluationRestorer_Failed", new object[] { ex.Message });
                    StatusBarTools.DisplayMessage("ItemRevaluationRestorer_PleaseFixTheProblemsWithDataAndTryToRunItOnceAgain");
                    // The error is both shown and registered, and the return skips the roll-over
                    // update.
                    ExceptionHandler.RegisterError(ex.Message, true);
                    return;
                }

                if (!operationCompletedSuccessfully)
                {
                    return;
                }

                UpdateRollOverConfiguration();
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestITC") //Item Costing Restoration
            {
                try
                {
                    // With dynamic costing, the data-layer path runs under a transaction lock;
                    // otherwise the static ItemCostingRestorer runs with no lock. The outer catch
                    // covers exceptions from the costing-mode check and from the static path,
                    // while the dynamic path has its own catch.
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled(""))
                    {
                        try
                        {
                            if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != DataLayerState.Initialized)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                return;
                            }

                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Started");

                            // TransactionChecker acts as a cross-session lock. If no status is
                            // set, this session claims it. If a status is set but its connection
                            // ID is empty or no longer alive, the stale claim is taken over. If a
                            // live connection holds it, the engine name, host and connection ID
                            // are reported and the branch returns. setStatus records whether this
                            // session owns the claim, so the finally erases only its own.
                            var transactionChecker = new TransactionChecker();
                            var setStatus = false;
                            try
                            {
                                if (!transactionChecker.GetStatus())
                                {
                                    transactionChecker.SetStatus(TransactionEngineType.ItemCostingRestoration);
                                    setStatus = true;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(transactionChecker.ConnectionId) ||
                                        !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                                    {
                                        transactionChecker.SetStatus(TransactionEngineType.ItemCostingRestoration);
                                        setStatus = true;
                                    }
                                    else
                                    {
                                        // somebody else is already using transactions and still working
                                        StatusBarTools.DisplayMessage(
                                            "ItemCostingRestoration_CannotStartAsThereAreAlreadyOpenedTransaction",
                                            transactionChecker.GetEngineName(),
                                            transactionChecker.ConnectionHostName,
                                            transactionChecker.ConnectionId);
                                        return;
                                    }
                                }

                                // Answering Yes (button 1) passes deleteData = true to the
                                // restoration manager at construction; No keeps it false.
                                var deleteData = false;

                                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemCostingRestoration_DoYouWantToDeleteAllDataMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), string.Empty) == 1)
                                {
                                    deleteData = true;
                                }

                                // The manager is disposed in a finally even when Initialize or
                                // Restore throws. The exception then passes the outer finally,
                                // which erases the lock, before it reaches the catch below.
                                var itemCostingManager = new ItemCostingRestorationManager(string.Empty, deleteData);
                                try
                                {
                                    itemCostingManager.Initialize();
                                    itemCostingManager.Restore(true);
                                }
                                finally
                                {
                                    itemCostingManager.Dispose();
                                }

                                StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Finished");
                            }
                            finally
                            {
                                if (setStatus)
                                {
                                    transactionChecker.EraseStatus();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors here are registered and displayed, then summarized with a
                            // failure message; by this point the lock has already been released by
                            // the finally above.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuilding_Failure");
                        }
                    }
                    else // Static Costing
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Started");

                        // Static costing path: the boolean from Restore chooses between the
                        // failure and the finished status message, and a thrown exception reaches
                        // the outer catch.
                        var itemCostingRestorer = new CylaLia.ProcessForce.API.Documents.Costing.Restoration.ItemCostingRestorer(string.Empty);
                        if (!itemCostingRestorer.Restore())
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuilding_Failure");
                        }
                        else
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuilding_Finished");
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuilding_FailureException", ex.Message);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestRCT") //Resource Costing Restoration
            {
                try
                {
                    // Same structure as item costing restoration, but with the
                    // ResourceCostingRestoration engine type in the lock and no prompt about
                    // deleting data.
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled(""))
                    {
                        try
                        {
                            if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != DataLayerState.Initialized)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                return;
                            }

                            StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Started");

                            // The lock follows the same three cases as for item costing: free,
                            // stale (empty or dead connection), or held by a live connection. A
                            // live holder aborts the branch with a message that names it.
                            var transactionChecker = new TransactionChecker();
                            var setStatus = false;
                            try
                            {
                                if (!transactionChecker.GetStatus())
                                {
                                    transactionChecker.SetStatus(TransactionEngineType.ResourceCostingRestoration);
                                    setStatus = true;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(transactionChecker.ConnectionId) ||
                                        !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                                    {
                                        transactionChecker.SetStatus(
                                            TransactionEngineType.ResourceCostingRestoration);
                                        setStatus = true;
                                    }
                                    else
                                    {
                                        // somebody else is already using transactions and still working
                                        StatusBarTools.DisplayMessage(
                                            "ResourceCostingRestoration_CannotStartAsThereAreAlreadyOpenedTransaction",
                                            transactionChecker.GetEngineName(),
                                            transactionChecker.ConnectionHostName,
                                            transactionChecker.ConnectionId);
                                        return;
                                    }
                                }

                                // Disposed in a finally, so the manager is released even when
                                // Initialize or Restore throws.
                                var resourceCostingManager = new ResourceCostingRestorationManager(string.Empty);
                                try
                                {
                                    resourceCostingManager.Initialize();
                                    resourceCostingManager.Restore();
                                }
                                finally
                                {
                                    resourceCostingManager.Dispose();
                                }

                                StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Finished");
                            }
                            finally
                            {
                                if (setStatus)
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
                    else //static costing
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Started");

                        // Static costing path: the boolean from Restore chooses between the
                        // failure and the finished status message.
                        var resourceCostingRestorer = new CylaLia.ProcessForce.API.Documents.Costing.Restoration.ResourceCostingRestorer(string.Empty);
                        if (!resourceCostingRestorer.Restore())
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCostingRebuilding_Failure");
                        }
                        else
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ResourceCostingRebuilding_Finished");
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCostingRebuilding_FailureException", ex.Message);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_Departments") //Employee Departments Form
            {
                try
                {
                    // Opens the Employee master data form and selects the entry with value -9 in
                    // combo item 45. The COM wrappers for the combo, its item and the item
                    // collection are released in a finally right after the selection, whether or
                    // not it succeeds.
                    var form = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee);
                    try
                    {
                        form.Freeze(true);
                        var items = form.Items;
                        var cboItem = items.Item("45");

                        var cboSpec = cboItem.Specific as SAPbouiCOM.ComboBox;
                        try
                        {
                            cboSpec.Select("-9", SAPbouiCOM.BoSearchKey.psk_ByValue);
                        }
                        finally
                        {
                            cboSpec.ReleaseComObject();
                            cboItem.ReleaseComObject();
                            items.ReleaseComObject();
                        }

                        // The form active after the selection is checked for type 942; if it
                        // matches, its UniqueID is mapped to the employee form's UniqueID in
                        // EmployeeDepartmentsFormBindings. An existing key is overwritten, so each
                        // 942 form keeps one binding, to the latest employee form.
                        var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                        var uid = activeForm.UniqueID;
                        if (activeForm.TypeEx == "942")
                        {
                            if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(uid))
                            {
                                //monitoring does not close; replaces with other UID
                                EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[uid] = form.UniqueID;
                            }
                            else
                            {
                                EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.Add(uid, form.UniqueID);
                            }
                        }
                    }
                    finally
                    {
                        // The employee form is unfrozen and hidden on every path, so it stays open
                        // without being shown. Exceptions anywhere in this branch are swallowed by
                        // the empty catch and produce no message.
                        form.Freeze(false);
                        form.VisibleEx = false;
                    }
                }
                catch
                { }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_Branches") //Employee Branches Form
            {
                try
                {
                    // Same steps as the departments branch, but with combo item 46, expected form
                    // type 943 and the EmployeeBranchesFormBindings map.
                    var form = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee);
                    try
                    {
                        form.Freeze(true);
                        var items = form.Items;
                        var cboItem = items.Item("46");
                        var cboSpec = cboItem.Specific as SAPbouiCOM.ComboBox;
                        try
                        {
                            cboSpec.Select("-9", SAPbouiCOM.BoSearchKey.psk_ByValue);
                        }
                        finally
                        {
                            cboSpec.ReleaseComObject();
                            cboItem.ReleaseComObject();
                            items.ReleaseComObject();
                        }

                        var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                        var uid = activeForm.UniqueID;
                        if (activeForm.TypeEx == "943")
                        {
                            if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(uid))
                            {
                                //monitoring does not close; replaces with other UID
                                EmployeeMasterDataForm.EmployeeBranchesFormBindings[uid] = form.UniqueID;
                            }
                            else
                            {
                                EmployeeMasterDataForm.EmployeeBranchesFormBindings.Add(uid, form.UniqueID);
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
                { }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_MORSched")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_SyncMor")  //sync whole ManufacturingOrder
            {
                // On failure, the result's Register method is called after the status-bar message;
                // on success only the message is shown.
                var result = ProductionOrderSynchronizer.Synchronize(string.Empty);
                if (result.Success)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationSucess");
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationFail");
                    result.Register(string.Empty);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RacaMORs")
            {
                // isException decides in the finally whether the finished message is shown, and it
                // is set only in the catch. A run that throws shows just the failure message, a
                // completed run shows just the finished one, and pressing No skips the whole
                // block.
                var isException = false;
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessStartMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), string.Empty) == 1) //Do you want to start process?
                {
                    try
                    {
                        // Updates account costing on all manufacturing orders in one call; there
                        // is no progress bar, and the handler waits until the call returns.
                        CostingQueries.UpdateAccountCostingOnAllMORs(string.Empty);
                    }
                    catch (Exception ex)
                    {
                        isException = true;
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFailedMessage"), 1, "Ok", "", "");
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                    }
                    finally
                    {
                        if (!isException)
                        {
                            ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFinishedMessage"), 1, "Ok", "", "");
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORUpdateAccountCostingProcessFinishedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                    }
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_RestCHL")//DORBEFEN_RestCHL
            {
                RestoreChangeLog(menuEvent);
            }
            else if (AppEngineManager.IsAEForm(menuEvent.MenuUID))
            {
                // Any menu ID not matched above that AppEngineManager reports as one of its forms
                // is opened by AppEngineManager. Because this test comes first, such an ID never
                // reaches the two branches below.
                AppEngineManager.OpenForm(menuEvent.MenuUID,null);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_HltChck")
            {
                FormDispatcher.Dispatch(menuEvent.MenuUID).LoadForm(null);
            }
            else
            {
                // Fallback for every other menu ID, including built-in client menus. When Dispatch
                // returns null, the null-conditional call does nothing and the click is left to
                // the client.
                var f = FormDispatcher.Dispatch(menuEvent.MenuUID);
                f?.LoadForm(null);
            }
        }

        /// <summary>
        /// Rewrites child line IDs for add-on UDO documents through the
        /// DORBEFEN_UpdateUDOChildLineId database procedure. It lists the UDOs and gathers the
        /// documents to skip from GetDuplicatedULineNumsObjects. Then, for each UDO, it reads every
        /// DocEntry from its table and calls the procedure once per document, advancing the
        /// progress bar once per UDO. With no matching UDOs, nothing runs and no message appears.
        /// </summary>
        private void RestoreChangeLog(PMenuEvent menuEvent)
        {
            try
            {
                var udoObjects = GetUdoObjectsCodes();
                var udoDocuments = GetDuplicatedULineNumsObjects();
                var qm = new QueryManager();

                // The progress bar maximum is one more than the UDO count; with 3 UDOs it is 4,
                // and the loop advances it three times.
                if (udoObjects.Count > 0)
                {
                    var pb = new ProgressBarManager(ConnectionHolder.Application,
                        Translation.GetTranslatedMessage("DORBEFEN_RestoreIDTPRogressBar"), udoObjects.Count + 1);

                    try
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessStarted"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

                        var listOfIds = new List<int>();
                        var anyDocumentFailed = false;

                        foreach (var udoObject in udoObjects)
                        {
                            listOfIds.Clear();
                            // The table name goes inside a double-quoted identifier and the object
                            // code inside a single-quoted literal, so each has its own quote
                            // character doubled; an object code such as A'B becomes A''B in the
                            // procedure call.
                            var tableName = (udoObject.Item2 ?? string.Empty).Replace("\"", "\"\"");
                            var objectCode = (udoObject.Item1 ?? string.Empty).Replace("'", "''");
                            // The @ prefix is added to the table name stored in OUDO to form the
                            // table that is read.
                            qm.CommandText = $"SELECT \"DocEntry\" FROM \"@{tableName}\"";
                            using (var rec = qm.Execute())
                            {
                                for (var j = 0; j < rec.RecordCount; j++)
                                {
                                    // Documents listed for this object code by
                                    // GetDuplicatedULineNumsObjects are skipped and never reach
                                    // the procedure. The cursor still has to move on before
                                    // continue; otherwise the next pass would read the same row
                                    // again.
                                    if (udoDocuments.ContainsKey(udoObject.Item1)
                                        && udoDocuments[udoObject.Item1].Any(p => p == rec.Fields.Item("DocEntry").Value))
                                    {
                                        rec.MoveNext();
                                        continue;
                                    }

                                    listOfIds.Add(rec.Fields.Item("DocEntry").Value);
                                    rec.MoveNext();
                                }
                            }

                            foreach (var documentId in listOfIds)
                            {
                                string cmd;
                                // On MsSql the procedure is called with EXEC and an unquoted name;
                                // any other database type uses CALL with a quoted name,
                                // parentheses and a trailing semicolon. For example, document 42
                                // of object X becomes EXEC DORBEFEN_UpdateUDOChildLineId 'X',42 on
                                // MsSql.
                                if (ConnectionHolder.DbType == DatabaseType.MsSql)
                                {
                                    cmd = $"EXEC DORBEFEN_UpdateUDOChildLineId '{objectCode}',{documentId}";
                                }
                                else
                                {
                                    cmd = $"CALL \"DORBEFEN_UpdateUDOChildLineId\" ('{objectCode}', {documentId});";
                                }
                                qm.CommandText = cmd;

                                try
                                {
                                    // The using block only disposes the returned recordset; the
                                    // procedure's output is not read.
                                    using (qm.Execute())
                                    { }
                                }
                                catch (Exception docEx)
                                {
                                    // A failing document is recorded and the loop goes on to the
                                    // next document. The progress bar still advances once per
                                    // object.
                                    anyDocumentFailed = true;
                                    ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(docEx.Message, docEx);
                                    continue;
                                }
                            }

                            pb.NextPosition();
                        }

                        // One failed document is enough to show the failure message box, even if
                        // all others succeeded. Each failure is registered without entering the
                        // errors list.
                        if (anyDocumentFailed)
                        {
                            ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_RestoreChangeLogRogressBarFinished"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                    }
                    finally
                    {
                        // Once created, the progress bar is stopped and disposed on every path,
                        // including when an exception escapes the loop.
                        pb.Stop();
                        pb.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures before the progress bar exists, such as in the two lookup
                // queries, and reports them the same way as failures during the loop.
                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), 1, "Ok", "", "");
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ChangeLogResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
            }
        }

        //List<(UdoObjectCode,TableName)>
        private List<Tuple<string, string>> GetUdoObjectsCodes()
        {
            // Returns one tuple per UDO whose Code starts with DORBEFEN: Item1 is the object code
            // and Item2 its table name. No matching rows give an empty list, which makes
            // RestoreChangeLog do nothing.
            var result = new List<Tuple<string, string>>();

            var qm = new QueryManager();
            qm.CommandText = "SELECT \"Code\", \"TableName\" FROM \"OUDO\" WHERE \"Code\" LIKE 'DORBEFEN%'";
            using (var rec = qm.Execute())
            {
                for (var i = 0; i < rec.RecordCount; i++)
                {
                    result.Add(new Tuple<string, string>(rec.Fields.Item("Code").Value, rec.Fields.Item("TableName").Value));
                    rec.MoveNext();
                }
            }

            return result;
        }

        // string - objectCode, List<int> - docEntry's
        private Dictionary<string, List<int>> GetDuplicatedULineNumsObjects()
        {
            // Builds a map from object code to DocEntry values out of the two SystemQueries
            // queries. Rows with a non-positive docEntry or an empty objectCode are ignored. The
            // first pass adds each DocEntry once per object code, while the second appends without
            // that check, so a value can appear twice; that only lengthens the Any lookup in
            // RestoreChangeLog.
            var result = new Dictionary<string, List<int>>();
            int tempDocEntry = 0;
            string tempObjectType = string.Empty;
            var qm = new QueryManager();

            qm.CommandText = SystemQueries.GetDuplicatedULineNumsObj();
            using (var rec = qm.Execute())
            {
                for (var i = 0; i < rec.RecordCount; i++)
                {
                    // tempDocEntry and tempObjectType are declared outside the loops and reused
                    // for every row of both queries; each row overwrites both before they are
                    // checked.
                    tempDocEntry = rec.Fields.Item("docEntry").Value;
                    tempObjectType = rec.Fields.Item("objectCode").Value;

                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(tempObjectType))
                    {
                        // create dictionary with object type and it's docEntries
                        if (result.ContainsKey(tempObjectType))
                        {
                            // if current docEntry does not exist in collection add it
                            if (!result[tempObjectType].Any(p => p == tempDocEntry))
                            {
                                result[tempObjectType].Add(tempDocEntry);
                            }
                        }
                        else
                        {
                            result.Add(tempObjectType, new List<int> { tempDocEntry });
                        }
                    }

                    rec.MoveNext();
                }
            }

            qm.CommandText = SystemQueries.GetDuplicatedULineNumsLogs();
            using (var rec = qm.Execute())
            {
                for (var i = 0; i < rec.RecordCount; i++)
                {
                    tempDocEntry = rec.Fields.Item("docEntry").Value;
                    tempObjectType = rec.Fields.Item("objectCode").Value;

                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(tempObjectType))
                    {
                        // create dictionary with object type and it's docEntries
                        if (result.ContainsKey(tempObjectType))
                        {
                            result[tempObjectType].Add(tempDocEntry);
                        }
                        else
                        {
                            result.Add(tempObjectType, new List<int> { tempDocEntry });
                        }
                    }

                    rec.MoveNext();
                }
            }

            return result;
        }

        private void UpdateRollOverConfiguration()
        {
            // Chooses the string-literal prefix for the target database: N'Y' on MsSql and n'Y'
            // otherwise. On MsSql the statement reads UPDATE "@DORBEFEN_CONFIG" SET "U_ROFinished"
            // = N'Y'. There is no WHERE clause, so every row of the configuration table is
            // updated.
            var falseCondition = CylaLia.Core.Connection.ConnectionHolder.DbType == DatabaseType.MsSql ? "N" : "n";

            var query = $@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_ROFinished"" = {falseCondition}'Y'";

            // Uses a DI API recordset taken from the company connection. The COM object is
            // released in the finally even when DoQuery throws.
            SAPbobsCOM.Recordset rsc =
                (SAPbobsCOM.Recordset)CylaLia.Core.Connection.ConnectionHolder.GetCompany()
                    .GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                rsc.DoQuery(query);
            }
            finally
            {
                rsc.ReleaseComObject();
            }
        }

        /// <summary>
        /// Ensures the two user data sources used by the resize handling exist on the form. Item
        /// throws when a data source is missing, and each catch then adds it: MaxiForm as
        /// 10-character text and MaxGridUDS as 40-character text.
        /// </summary>
        private static void CheckAndAddResizeUDS(Form frm)
        {
            try
            {
                frm.DataSources.UserDataSources.Item("MaxiForm");
            }
            catch
            {
                frm.DataSources.UserDataSources.Add("MaxiForm", BoDataType.dt_SHORT_TEXT, 10);
            }
            try
            {
                frm.DataSources.UserDataSources.Item("MaxGridUDS");
            }
            catch
            {
                frm.DataSources.UserDataSources.Add("MaxGridUDS", BoDataType.dt_SHORT_TEXT, 40);
            }
        }

        /// <summary>
        /// Runs after the client has handled the click. First, the licence is checked against the
        /// menu that owns the current form's type, and a failure closes the form and rethrows the
        /// message. Then menu-specific follow-up runs, and finally the resize menu 8802 is handled
        /// independently of the branches above.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.CurrentForm != null)
            {
                // An empty parent menu ID means the form type has no owning menu, so no licence
                // check is made for it.
                var parentMenuUid = CylaLia.Core.Licencing.PermissionsManager.GetMenuIdFromFormTypeEx(menuEvent.CurrentForm.TypeEx);
                if (!string.IsNullOrEmpty(parentMenuUid))
                {
                    try
                    {
                        CylaLia.Core.Licencing.PermissionsManager.ValidateLicence(parentMenuUid);
                    }
                    catch (Exception ex)
                    {
                        // The form is closed before the exception is rethrown, so a form opened
                        // without a valid licence does not stay on screen; only the message of the
                        // original exception is carried over.
                        menuEvent.CurrentForm.Close();
                        throw new Exception(ex.Message);
                    }
                }
            }

            if (menuEvent.MenuUID.Equals("DORBEFEN_7"))
            {
                // DORBEFEN_7 finishes in two steps: the before-handler loaded and filled the form,
                // and here the dispatcher's InitializeForm receives the form that is active after
                // the click.
                FormDispatcher.Dispatch(menuEvent.MenuUID).InitializeForm(GetApplication().Forms.ActiveForm);//05KnowledgeCenter
            }
            else if (menuEvent.MenuUID.Equals("1282"))
            {
                if (isAddButtonPressedOnLicensePlate)
                {
                    // A new license-plate document is created to push its header values into the
                    // form, and casting it to UIUDOBean gives access to LoadToForm. The flag is
                    // cleared afterwards, so the next 1282 click does not repeat this.
                    var licencePlateManager = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocLicencePlates) as ILicencePlate;
                    var filedManger = licencePlateManager as UIUDOBean;
                    filedManger.LoadToForm(menuEvent.CurrentForm, "header");
                    isAddButtonPressedOnLicensePlate = false;
                }
                else if (menuEvent.CurrentForm.TypeEx == "DORBEFEN_ORAC")
                {
                    // For the resource accounting form, the rscAcct grid gets one row per account
                    // property of the document, each with its caption from
                    // ResourceAccountingTitles. The row count comes from reflection over the
                    // Accounts object's properties.
                    var titles = new ResourceAccountingTitles();

                    var f = menuEvent.CurrentForm;
                    f.Freeze(true);
                    try
                    {
                        var grd = (Grid)f.Items.Item("rscAcct").Specific;
                        {
                            PropertyInfo[] accountsProps =
                                ((IResourcesAccounting)
                                 UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocResourcesAccounting)).Accounts.GetType()
                                     .GetProperties();
                            int accountsCount = GetAccountsCount(accountsProps);

                            var dt = grd.DataTable;
                            // Rows are cleared before new ones are added, so repeated add clicks
                            // do not stack rows. Rows.Add(n) appends n empty rows at once, and
                            // SetValue then fills the title column of rows 0 to n-1.
                            dt.Rows.Clear();
                            dt.Rows.Add(accountsCount);

                            for (int i = 0; i < accountsCount; i++)
                            {
                                dt.SetValue("title", i, titles.GetTitle(i));
                            }
                        }
                    }
                    finally
                    {
                        f.Freeze(false);
                    }
                }
            }
            else
            {
                // For every other menu, an active form of type DORBEFEN_OverheadType gets its
                // translated title. Any error, for example when there is no active form, is
                // swallowed.
                try
                {
                    var frm = ConnectionHolder.Application.Forms.ActiveForm;
                    if (frm.TypeEx == "DORBEFEN_OverheadType")
                    {
                        frm.Title = Translation.GetTranslatedMessage("DORBEFEN_OverheadTypesForm_Title");
                    }
                }
                catch
                { }
            }

            // On resize, the UID of the item that fills the whole client area is stored in
            // MaxGridUDS, or an empty string if no item does. The handler returns early for form
            // types with no registered item event.
            if (menuEvent.MenuUID == "8802") //Resize
            {
                Form frm = menuEvent.CurrentForm;
                if (ItemEventRegister.GetProperEvent(frm.TypeEx) == null)
                    return;
                var nameUi = ReturnItemUIDIfIsMaximized(frm);
                CheckAndAddResizeUDS(frm);
                frm.DataSources.UserDataSources.Item("MaxGridUDS").Value = nameUi;
                // When no item is maximized but MaxiForm still holds a value, the flag is cleared
                // and the window state is toggled twice so the client lays the form out again. A
                // maximized form is restored and re-maximized, and any other form is maximized and
                // restored, so each ends in its original state.
                if (String.IsNullOrEmpty(nameUi))
                    if (!String.IsNullOrEmpty(frm.DataSources.UserDataSources.Item("MaxiForm").Value))
                    {
                        frm.DataSources.UserDataSources.Item("MaxiForm").Value = String.Empty;
                        try
                        {
                            frm.Freeze(true);
                            if (frm.State == BoFormStateEnum.fs_Maximized)
                            {
                                frm.State = BoFormStateEnum.fs_Restore;
                                frm.State = BoFormStateEnum.fs_Maximized;
                            }
                            else
                            {
                                frm.State = BoFormStateEnum.fs_Maximized;
                                frm.State = BoFormStateEnum.fs_Restore;
                            }
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }
            }
        }

        /// <summary>
        /// Counts properties whose names start with U_, leaving out U_Title and U_LineNum. For
        /// properties U_Title, U_LineNum, U_A, U_B and Code, the count is 2.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (PropertyInfo p in accountsProps)
                if (p.Name.StartsWith("U_") && !p.Name.Equals("U_Title") && !p.Name.Equals("U_LineNum"))
                    count++;

            return count;
        }

        /// <summary>
        /// After the user confirms, rebuilds item details for every item returned by
        /// GetItemsToRestoreItemDetails. The item-detail tables are cleared first, one document is
        /// added per item, and queued inventory and planning calculations are flushed. In the
        /// finally, item costing is restored once for all items when dynamic costing is on and
        /// nothing has failed.
        /// </summary>
        private void RestoreItemDetails()
        {
            bool allFine = true;
            bool isException = false;
            int updatedItems = 0;
            if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessStartMessage"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), string.Empty) == 1) //Do you want to start process?
            {
                try
                {
                    #region Check Dynamic Costing and RollOver

                    // The static suspend flag is raised only when dynamic costing is on, and the
                    // finally lowers it again, so a failure cannot leave it set.
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled(""))
                    {
                        ItemCostingRestorationManager.SuspendItemCostingRestoration = true;
                    }

                    #endregion Check Dynamic Costing and RollOver

                    #region Restore IDT Tables

                    //Restore all IDT tables
                    for (int i = 1; i < 14; i++)
                    {
                        try
                        {
                            // The loop clears @DORBEFEN_IDT1 through @DORBEFEN_IDT13 (i runs from
                            // 1 to 13), then the @DORBEFEN_OIDT header. An error on one table is
                            // swallowed, so the remaining tables are still cleared.
                            SystemQueries.RestoreItemDetailsRemoveOldData(string.Empty, string.Format("@DORBEFEN_IDT{0}", i));
                        }
                        catch { }
                    }
                    //Restore IDT hderader
                    try
                    {
                        SystemQueries.RestoreItemDetailsRemoveOldData(string.Empty, "@DORBEFEN_OIDT");
                    }
                    catch { }

                    #endregion Restore IDT Tables

                    using (var rec = SystemQueries.GetItemsToRestoreItemDetails())
                    {
                        // Sized one past the item count: with 100 items the maximum is 101, and
                        // the bar advances 100 times.
                        var pb = new ProgressBarManager(ConnectionHolder.Application,
                            Translation.GetTranslatedMessage("DORBEFEN_RestoreIDTPRogressBar"), rec.RecordCount + 1);

                        try
                        {
                            // With no items, allFine becomes false and no document is added, but
                            // the queued calculations below still run before the return.
                            if (rec.RecordCount == 0)
                            {
                                allFine = false;
                            }
                            if (allFine)
                            {
                                var overallItemsCount = rec.RecordCount;
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessStarted", overallItemsCount), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

                                //Restore
                                for (int i = 0; i < rec.RecordCount; i++)
                                {
                                    var itemDetails = (IItemDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocItemDetails);
                                    // Field 0 of the row is the item code. CFG_RestoreItemCosting
                                    // is set to N on each document, and item costing is restored
                                    // once in the finally when dynamic costing is on.
                                    itemDetails.U_ItemCode = rec.Fields.Item(0).Value;
                                    itemDetails.CFG_RestoreItemCosting = "N";
                                    itemDetails.Add();
                                    updatedItems++;

                                    // On every fifteenth item, starting with the first (i = 0, 15,
                                    // 30 ...), pending timer messages are removed and the text is
                                    // updated. With 100 items it shows 1/100, 16/100 and so on up
                                    // to 91/100.
                                    if (i % 15 == 0)
                                    {
                                        ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                                        pb.SetText(string.Format("{0}/{1}", i + 1, overallItemsCount));
                                    }

                                    rec.MoveNext();
                                    pb.NextPosition();
                                }
                            }

                            #region Flush Queued Calculations

                            // These run after the loop whether or not items were processed, so
                            // even an empty run flushes pending inventory-line and planning
                            // updates.
                            ItemDetailsQueries.UpdateInventoryLines();
                            ItemDetailsQueries.UpdatePlanningData(string.Empty);

                            #endregion Flush Queued Calculations

                            if (!allFine)
                            {
                                // This return still passes through both finally blocks: the
                                // progress bar is disposed, item costing may be restored, and
                                // since updatedItems is 0, the plain finished message is shown.
                                return;
                            }
                        }
                        finally
                        {
                            pb.Stop();
                            pb.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    isException = true;
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedMessage"), 1, "Ok", "", "");
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                }
                finally
                {
                    #region Check Dynamic Costing and RollOver

                    // Lowered on every path through the confirmed run, before the costing
                    // restoration below starts.
                    ItemCostingRestorationManager.SuspendItemCostingRestoration = false;
                    // Costing restoration follows only when no exception occurred and dynamic
                    // costing is on. Without an initialized data layer it is skipped with the
                    // three configuration errors, and the finished message below still appears.
                    if (!isException && DynamicCostingDataManager.IsDynamicCostingEnabled(""))
                    {
                        if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != DataLayerState.Initialized)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                        }
                        else
                        {
                            //Restore Item Costing
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemCostingResorationProcessStarted"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                            // Constructed with deleteData false and restored with false, whereas
                            // the menu-driven item costing restoration asks about deleting data
                            // and passes true to Restore.
                            var itemCostingManager = new ItemCostingRestorationManager(string.Empty, false);
                            try
                            {
                                itemCostingManager.Initialize();
                                itemCostingManager.Restore(false);
                            }
                            catch (Exception ex)
                            {
                                isException = true;
                                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedCostingMessage"), 1, "Ok", "", "");
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFailedCostingMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
                            }
                            finally
                            {
                                itemCostingManager.Dispose();
                            }
                        }
                    }

                    #endregion Check Dynamic Costing and RollOver

                    // A costing failure also sets isException, so only runs with no failure at any
                    // stage reach the finished messages; updatedItems picks the wording that
                    // includes the count.
                    if (!isException)
                    {
                        if (updatedItems > 0)
                        {
                            ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedItemsMessage", updatedItems), 1, "Ok", "", "");
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedItemsMessage", updatedItems), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                        else
                        {
                            ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedMessage"), 1, "Ok", "", "");
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsResorationProcessFinishedMessage"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the form's XML description and returns the UID of the last item whose width and
        /// height both equal the form's client_width and client_height, compared as attribute
        /// strings. If the client area is 800 by 600, an item at 800 by 600 matches while one at
        /// 799 by 600 does not; no match gives an empty string.
        /// </summary>
        private string ReturnItemUIDIfIsMaximized(Form frm)
        {
            // The element path Application/forms/action/form/items/action/item follows the layout
            // returned by GetAsXML, and a later matching item overwrites an earlier one.
            XDocument doc = XDocument.Parse(frm.GetAsXML());

            IEnumerable<XElement> items =
                doc.Element("Application").Element("forms").Element("action").Element("form").Element("items").Element("action").Elements("item");
            string lastItem = "";
            var elFrm = doc.Element("Application").Element("forms").Element("action").Element("form");
            var clientWidth = elFrm.Attribute("client_width").Value;
            var clientHeight = elFrm.Attribute("client_height").Value;
            foreach (XElement item in items)
            {
                var height = item.Attribute("height").Value;
                var width = item.Attribute("width").Value;
                if (height == clientHeight && width == clientWidth)
                {
                    lastItem = item.Attribute("uid").Value;
                }
            }
            return lastItem;
        }

        #endregion Public Methods
    }
}
