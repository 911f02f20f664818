/*
 * Handles item events of the cost roll-up form: link buttons open a bill of materials, the
 * "Choose" columns of two matrices toggle selection flags in their data tables, and the run button
 * performs the roll-up. When dynamic costing is enabled, a run probes the data layer connection,
 * claims a manual transaction-engine status, reads the form's selections through
 * CostRollUpDataExtractor and can widen the item list with semi-finished goods found by walking
 * bills of materials recursively. It then hands everything to DynamicCostingDataManager to
 * initialize, calculate and save. Otherwise it runs one RollUpPerformer per cost category and
 * stops at the first failure. Checkbox handlers keep the dependent options in step with the
 * structure option, and resize helpers built in the constructor handle resize events.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Costing.Performers;
using CylaLia.ProcessForce.API.DynamicCosting.Common;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using System.Collections.Concurrent;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollUp
{       
    /// <summary>
    /// The attribute and HandleEvent both use the same form type string, so this handler only acts
    /// on events from the cost roll-up form.
    /// </summary>
    [EnableEvent("DORBEFEN_CostRollUp")]
    class CostRollUpEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds both resize helpers before any event arrives, because OnFormResizeAfter uses them
        /// without null checks.
        /// </summary>
        public CostRollUpEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// For the from and to link buttons, the item code held in the form's user data source is
        /// resolved to its bill of materials with the default revision, and that master data form
        /// is opened. Turning bubbling off stops the default link action only after a form has been
        /// opened. Exceptions are registered and not rethrown, so the click never fails upward.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "FromLnk")
            {
                try
                {
                    var formItem = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx;
                    var bomCode = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", formItem);
                    // If the item has no default-revision bill of materials, nothing is opened and
                    // the event bubbles as usual.
                    if (string.IsNullOrEmpty(bomCode))
                        return;

                    FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials);
                    SetBubbleEvent(false);

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "ToLnk")
            {
                try
                {
                    var formItem = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx;
                    var bomCode = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", formItem);
                    if (string.IsNullOrEmpty(bomCode))

                        return;

                    FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials);
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Dispatches on the pressed item. The warehouse and cost category matrices toggle "Y"/"N"
        /// flags in their data tables. The other buttons close the form, run the roll-up, open the
        /// item properties selector or apply the structure option.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "WhsMtx" && itemEvent.ColUID == "Choose")
            {
                var oForm = itemEvent.CurrentForm;
                var dtW = oForm.DataSources.DataTables.Item("Warehouses");
                // Row 0 is the column header, so a header click sets every row at once: depending
                // on CostRollUpTools.GetCheckingStatus all rows become "N" or all become "Y". The
                // matrix is then reloaded so the grid shows the new values.
                if (itemEvent.Row == 0)
                {
                    if (CostRollUpTools.GetCheckingStatus(dtW, "Choose"))
                        for (var i = 0; i < dtW.Rows.Count; i++)
                            dtW.SetValue("Choose", i, "N");
                    else
                        for (var i = 0; i < dtW.Rows.Count; i++)
                            dtW.SetValue("Choose", i, "Y");
                    (oForm.Items.Item("WhsMtx").Specific as Matrix)?.LoadFromDataSourceEx();
                }
                else if (itemEvent.Row <= dtW.Rows.Count)
                {                    
                    // Matrix rows count from 1 and data table rows from 0, so clicking matrix row
                    // 3 flips data table row 2. Rows past the table's count are ignored, and a
                    // single-row toggle does not reload the matrix.
                    if ((string)dtW.GetValue("Choose", itemEvent.Row - 1) == "Y")
                        dtW.SetValue("Choose", itemEvent.Row - 1, "N");
                    else
                        dtW.SetValue("Choose", itemEvent.Row - 1, "Y");
                }
            }
            // This if starts its own chain, separate from the warehouse check above. The else-if
            // branches below are tested only when the pressed item is not CostMtx.
            if (itemEvent.ItemUID == "CostMtx")
            {
                if (itemEvent.ColUID == "Choose")
                {
                    var oform = itemEvent.CurrentForm;
                    var dtC = oform.DataSources.DataTables.Item("CostCtg");
                    if (itemEvent.Row == 0)
                    {
                        if (CostRollUpTools.GetCheckingStatus(dtC, "Choose"))
                            for (var i = 0; i < dtC.Rows.Count; i++)
                                dtC.SetValue("Choose", i, "N");
                        else
                            for (var i = 0; i < dtC.Rows.Count; i++)
                                dtC.SetValue("Choose", i, "Y");
                        (oform.Items.Item("CostMtx").Specific as SAPbouiCOM.Matrix)?.LoadFromDataSourceEx();
                    }
                    else if (itemEvent.Row <= dtC.Rows.Count)
                    {
                        if ((string)dtC.GetValue("Choose", itemEvent.Row - 1) == "Y")
                            dtC.SetValue("Choose", itemEvent.Row - 1, "N");
                        else
                            dtC.SetValue("Choose", itemEvent.Row - 1, "Y");
                    }

                }
            }
            else if (itemEvent.ItemUID == "2")       //Close button          
            {
                // Item "2" is the form's close button, per the comment on the branch.
                itemEvent.CurrentForm.Close();
            }
            else if (itemEvent.ItemUID == "RunNewBtn")
            {
                // The dynamic costing path needs an initialized data layer and a reachable
                // connection. Every failure shows the configuration hints and returns before any
                // log file or transaction status is created.
                if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                {

                    try
                    {
                        var layerState = DataLayer.GetLayerState();
                        if (layerState != DataLayerState.Initialized)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            return;
                        }
                        // The connection is opened only as a probe and disposed right away; the
                        // calculation does not use it.
                        using (var conn = CylaLia.Core.DI.Database.DataLayer.GetConnection())
                        {
                            if (conn == null)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                return;
                            }
                        }
                    }
                    catch
                    {
                        // Any exception during the probe is reported the same way as a missing
                        // configuration.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                        return;
                    }
                    var oForm = itemEvent.CurrentForm;
                    DynamicCostingDataManager dcMgr = new DynamicCostingDataManager();
                    dcMgr.StartDateTime = DateTime.Now;
                    // File logging is switched on before InitializeLogFile, so the start message
                    // below is written both to the status bar and to the log.
                    dcMgr.WriteMessagesToFile = true;
                    dcMgr.InitializeLogFile();
                    StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_RollUpStarted");
                    dcMgr.LogMessageToFile("DORBEFEN_CostRollUp_RollUpStarted");

                    // The transaction checker blocks concurrent runs. A recorded status whose
                    // connection is still alive stops this run. A missing or dead connection id is
                    // treated as stale and overwritten with a manual status.
                    var transactionChecker = new TransactionChecker();

                    // isManual marks that this run claimed the status, so the outer finally erases
                    // only its own claim. dcMgrDisposed keeps the outer finally from disposing the
                    // manager a second time after the inner finally has done so.
                    bool isManual = false;
                    bool dcMgrDisposed = false;

                    try
                    {
                        if (transactionChecker.GetStatus() == true)
                        {
                            if (string.IsNullOrEmpty(transactionChecker.ConnectionId) || !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                            {
                                transactionChecker.SetStatus(TransactionEngineType.Manual);
                                isManual = true;
                            }
                            else
                            {
                                // Another live session holds the status. The outer finally still
                                // runs: it disposes the manager but leaves the status in place,
                                // because isManual is false.
                                StatusBarTools.DisplayMessage("RollUp_CannotStartAsThereAreAlreadyOpenedTransaction", transactionChecker.GetEngineName(), transactionChecker.ConnectionHostName, transactionChecker.ConnectionId);
                                return;
                            }
                        }
                        else
                        {
                            transactionChecker.SetStatus(TransactionEngineType.Manual);
                            isManual = true;
                        }


                        CostRollUpDataExtractor riDataEx = new CostRollUpDataExtractor();
                        StatusBarTools.DisplayMessage("RollUp_RetrievingInitialDataThisStepMayTakeUpTo5Minutes");
                        dcMgr.LogMessageToFile("RollUp_RetrievingInitialDataThisStepMayTakeUpTo5Minutes");
                        // ExtractData reads the selections from the dialog together with the item
                        // filter query that ItemPropertiesDataTransferer returns for this form
                        // UID, which the PrpsBtn branch binds. When it returns false, nothing is
                        // calculated.
                        if (riDataEx.ExtractData(oForm, ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true)))  //extract data from dialog window
                        {
                            var conn = riDataEx.DbConnection;
                            // Either explicit items or standard items are enough to proceed.
                            // Warehouses are required only when item cost is managed per
                            // warehouse.
                            if (riDataEx.Items.Count == 0 && riDataEx.StandardItems.Count == 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NoItemsAreDefined");
                                return;
                            }
                            if (riDataEx.CostCategories.Count == 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NoCostCategoriesAreDefined");
                                return;
                            }
                            if (riDataEx.Warehouses.Count == 0 && ItemCostingTools.GetItemCostWarehouseManagementState())
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NoWarehousesAreDefined");
                                return;
                            }

                            // The list starts as a copy of StandardItems and then gets every item
                            // code from Items. Codes present in both sources appear twice.
                            List<string> allowedItems = new List<string>(riDataEx.StandardItems);

                            foreach (var el in riDataEx.Items)
                                allowedItems.Add(el.ItemCode);

                            bool overStr = (oForm.DataSources.UserDataSources.Item("OverStr").ValueEx == "Y");
                            bool useBtSize = (oForm.DataSources.UserDataSources.Item("UseBtSize").ValueEx == "Y");
                            bool useOwnCoproductCosts = (oForm.DataSources.UserDataSources.Item("CalCprCost").ValueEx == "Y");
                            bool useOwnScrapCosts = (oForm.DataSources.UserDataSources.Item("CalScrCost").ValueEx == "Y");
                            bool saveCostedBom = (oForm.DataSources.UserDataSources.Item("CalcCBOM").ValueEx == "Y");

                            dcMgr.SaveCostedBomData = saveCostedBom;
                            dcMgr.UseFinalGoodBatchSize = useBtSize;
                            dcMgr.UseOwnCoproductsCosts = useOwnCoproductCosts;
                            dcMgr.UseOwnScrapCosts = useOwnScrapCosts;

                            // With the structure option on, the bills of materials of all allowed
                            // items are walked and the semi-finished goods found are appended. The
                            // Contains check skips any code already in the list, for example an
                            // item that was selected explicitly.
                            if (overStr)
                            {
                                StatusBarTools.DisplayMessage("RollUp_RetrievingTreeStructureDataThisStepMayTakeUpTo15Minutes");
                                dcMgr.LogMessageToFile("RollUp_RetrievingTreeStructureDataThisStepMayTakeUpTo15Minutes");
                                foreach (var allowedItem in ExtractAllowedItems(allowedItems))
                                {
                                    if (!allowedItems.Contains(allowedItem.ItemCode))
                                        allowedItems.Add(allowedItem.ItemCode);
                                }
                            }

                            Performance.MeasureMemoryBeforeOperations();

                            ProgressBar oProgressBar = null;
                            // A progress bar with a maximum of 5000 is created only for the DI API
                            // connection type. Otherwise null is passed to Initialize, Calculate
                            // and Save, and the finally skips Stop and release.
                            if (ConnectionHolder.ConType == ConnectionType.DIAPI)
                            {
                                oProgressBar = ConnectionHolder.Application.StatusBar.CreateProgressBar("", 5000, false);
                                oProgressBar.Value = 0;
                            }
                            try
                            {

                                StatusBarTools.DisplayMessage("RollUp_RetrievingDataAndCalculatingCosts");
                                dcMgr.LogMessageToFile("RollUp_RetrievingDataAndCalculatingCosts");

                                // Calculation and saving run only after Initialize succeeds; a
                                // false result shows an error and saves nothing.
                                if (dcMgr.Initialize(oProgressBar))
                                {
                                    // When item cost is not managed by warehouse, the selected
                                    // warehouses are replaced by the single entry "ALL", and that
                                    // one-element list is what Calculate receives.
                                    if (!DynamicCostingDataManager.IsItemCostManagedByWarehouse)
                                    {

                                        riDataEx.Warehouses.Clear();
                                        riDataEx.Warehouses.Add("ALL");
                                    }
                                    // An unchecked box selects calculation by actual cost. A
                                    // checked box selects the coproduct's or scrap's own cost. For
                                    // example, CalCprCost = "Y" gives
                                    // CoproductCalculationType.ByCoproductCost.
                                    dcMgr.Calculate(oProgressBar,
                                        !useOwnCoproductCosts ? CoproductCalculationType.ByActualCost : CoproductCalculationType.ByCoproductCost,
                                        !useOwnScrapCosts ? ScrapCalculationType.ByActualCost : ScrapCalculationType.ByScrapCost,
                                        riDataEx.CostCategories, riDataEx.Warehouses, allowedItems, overStr, useBtSize, saveCostedBom);
                                    dcMgr.Save(oProgressBar);
                                    Performance.MeasureMemoryAfterOperations();
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_RollUpSuccess"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                                }
                                else
                                {
                                    StatusBarTools.DisplayErrorMessage("DynamicCostRollUpInitializationFailedError");
                                }

                            }
                            catch (Exception ex)
                            {
                                // Errors in initialize, calculate or save are shown and registered
                                // rather than rethrown, so both finally blocks still release the
                                // manager, the progress bar and the transaction status.
                                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                            }
                            finally
                            {
                                // The flag set right after Dispose stops the outer finally from
                                // disposing again. The COM progress bar is stopped before its COM
                                // object is released.
                                dcMgr.Dispose();
                                dcMgrDisposed = true;
                                if (oProgressBar != null)
                                {
                                    oProgressBar.Stop();
                                    Memory.ReleaseComObject(oProgressBar);
                                }
                            }
                        }
                        else
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_DataExtractionFailed");
                        }
                    }
                    finally
                    {
                        // This runs on every exit after the status was handled, including the
                        // early returns for empty items, categories or warehouses and a failed
                        // extraction.
                        if (isManual)
                            transactionChecker.EraseStatus();
                        if (!dcMgrDisposed)
                            dcMgr.Dispose();
                    }

                }
                else
                {
                    // Without dynamic costing, no data layer probe, transaction status or log file
                    // is used. The same three validations apply, and each cost category is rolled
                    // up separately.
                    StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_RollUpStarted");
                    var oform = itemEvent.CurrentForm;
                    CostRollUpDataExtractor riDataEx = new CostRollUpDataExtractor();
                    if (riDataEx.ExtractData(oform, ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true)))  //extract data from dialog window
                    {
                        if (riDataEx.Items.Count == 0 && riDataEx.StandardItems.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NoItemsAreDefined");
                            return;
                        }
                        if (riDataEx.CostCategories.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NoCostCategoriesAreDefined");
                            return;
                        }
                        if (riDataEx.Warehouses.Count == 0 && ItemCostingTools.GetItemCostWarehouseManagementState())
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NoWarehousesAreDefined");
                            return;
                        }
                        bool overStr = (oform.DataSources.UserDataSources.Item("OverStr").ValueEx == "Y");
                        bool useBtSize = (oform.DataSources.UserDataSources.Item("UseBtSize").ValueEx == "Y");
                        foreach (var category in riDataEx.CostCategories)                               
                        {
                            // Only the structure and batch size options are read on this path. The
                            // first failing category shows and registers an error with its code
                            // and ends the run without the success message, and categories after
                            // it are not processed.
                            var result = new RollUpPerformer(string.Empty, riDataEx.Items, riDataEx.StandardItems, category).RollUp(riDataEx.Warehouses, overStr, useBtSize, riDataEx.Items);
                            if (!result.Success)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_RollUpFailed",category);
                                result.Register(Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_RollUpFailed",category));
                                return;
                            }
                        }
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_RollUpSuccess"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                    }
                    else
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_DataExtractionFailed");
                }
            }
            else if (itemEvent.ItemUID == "PrpsBtn")
            {
                var oform = itemEvent.CurrentForm;
                // Opens the item properties selector and binds it to this form by UID, so that a
                // later run can fetch the filter query built there. LoadData receives this form's
                // type.
                var propertiesForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                var propertiesUID = propertiesForm.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, propertiesUID);
                ItemPropertiesFormData.LoadData(propertiesForm, oform.TypeEx); 
            }
            else if (itemEvent.ItemUID == "OverStrCbx")
            {
                var oForm = itemEvent.CurrentForm;
                // Whenever the structure option is toggled, the four dependent options are reset
                // to "N". Their checkboxes are enabled when the structure option is on and
                // disabled when it is off, so a dependent option can only be checked while the
                // structure option is on.
                bool enabled = (oForm.DataSources.UserDataSources.Item("OverStr").ValueEx == "Y");
                if (enabled)
                {
                    oForm.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                    oForm.Items.Item("UseBatSCbx").Enabled = true;

                    oForm.DataSources.UserDataSources.Item("CalCprCost").ValueEx = "N";
                    oForm.Items.Item("CprCostCbx").Enabled = true;

                    oForm.DataSources.UserDataSources.Item("CalScrCost").ValueEx = "N";
                    oForm.Items.Item("ScrCostCbx").Enabled = true;

                    oForm.DataSources.UserDataSources.Item("CalcCBOM").ValueEx = "N";
                    oForm.Items.Item("ClcCBOMCbx").Enabled = true;
                }
                else
                {
                    if (!enabled)
                        oForm.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                    oForm.Items.Item("UseBatSCbx").Enabled = false;

                    if (!enabled)
                        oForm.DataSources.UserDataSources.Item("CalCprCost").ValueEx = "N";
                    oForm.Items.Item("CprCostCbx").Enabled = false;

                    if (!enabled)
                        oForm.DataSources.UserDataSources.Item("CalScrCost").ValueEx = "N";
                    oForm.Items.Item("ScrCostCbx").Enabled = false;

                    if (!enabled)
                        oForm.DataSources.UserDataSources.Item("CalcCBOM").ValueEx = "N";
                    oForm.Items.Item("ClcCBOMCbx").Enabled = false;
                }
            }
        }

        /// <summary>
        /// Copies the first selected ItemCode into the from or to item user data source, depending
        /// on which choose-from-list fired. An empty or null selection leaves both values
        /// unchanged, and errors are registered, not thrown.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_FromItemCode")
                    {
                        UserDataSource val = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm");
                        val.ValueEx = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                    }

                    else if (cflEvent.ChooseFromListUID == "CFL_ToItemCode")
                    {
                        UserDataSource val = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm");
                        val.ValueEx = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Opens the cost category master data for the clicked row, using matrix row minus one as
        /// the data table index. Bubbling is turned off even when the code is empty, so the default
        /// link action never runs, and any exception is swallowed silently.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "CostMtx" && itemEvent.ColUID == "Code")
            {
                try
                {
                    var dtCostCategory = itemEvent.CurrentForm.DataSources.DataTables.Item("CostCtg");
                    var code = (string)dtCostCategory.GetValue("TableCode", itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", code, ObjectTypes.CostCategory);
                    }
                    SetBubbleEvent(false);
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Returns true only for events whose form type matches this handler's form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CostRollUp";
        }

        /// <summary>
        /// Queries allowed items in batches of at most 1000 codes from GetSqlStatementPart2. Each
        /// row becomes an AllowedItem, and the semi-goods reached through that batch's BOM codes
        /// are appended after the batch's own rows. The result can repeat item codes; the caller
        /// removes codes it already has.
        /// </summary>
        private List<AllowedItem> ExtractAllowedItems(List<string> allowedItems)
        {
            List<AllowedItem> result = new List<AllowedItem>(1);
            if (allowedItems.Count > 0)
            {
                //we work at most on 1000 values at once

                foreach (var sqlSetupPart in GetSqlStatementPart2(allowedItems))
                {
                    using (CTRecordset Exstracted = new CostingBaseQueries().GetRollUpAllowedItems("", sqlSetupPart))
                    {
                        int recordCount = Exstracted.RecordCount;
                        if (Exstracted.RecordCount == 0)
                            continue;

                        List<string> bomCodes = new List<string>(1);
                        for (int I = 0; I < recordCount; I++)
                        {
                            dynamic ItemCode = Exstracted.Fields.Item("ItemCode").Value;
                            dynamic BomCode = Exstracted.Fields.Item("BomCode").Value;

                            result.Add(new AllowedItem()
                            {
                                ItemCode = Convert.ToString(ItemCode),
                                BillOfMaterialsCode = Convert.ToString(BomCode)
                            });

                            // Only rows with a non-empty BOM code are followed further down the
                            // structure.
                            if (!string.IsNullOrEmpty(BomCode))
                                bomCodes.Add(BomCode);


                            Exstracted.MoveNext();
                            // On rows 0, 200, 400 and so on, pending timer messages are removed
                            // from the application queue, but only for the DI API connection type.
                            if ((I % 200) == 0 && ConnectionHolder.ConType == ConnectionType.DIAPI)
                                ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                        }

                        if (bomCodes.Count > 0)
                            result.AddRange(ExtractSemiGoods(bomCodes));

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Handles rows the same way as ExtractAllowedItems, but runs one query on the given
        /// connection and temp table name, with no batching. allowedItems is only checked for being
        /// non-empty; its codes are not passed to the query.
        /// </summary>
        private List<AllowedItem> ExtractAllowedItemsQuick(List<string> allowedItems, DbConnection conn, string tempTableName)
        {
            List<AllowedItem> result = new List<AllowedItem>(1);
            if (allowedItems.Count > 0)
            {
                using (CTRecordset Exstracted = API.Queries.Query.CostingQueries.GetRollUpAllowedItems2("", tempTableName, conn))
                {
                    int recordCount = Exstracted.RecordCount;


                    List<string> bomCodes = new List<string>(1);
                    for (int I = 0; I < recordCount; I++)
                    {
                        dynamic ItemCode = Exstracted.Fields.Item("ItemCode").Value;
                        dynamic BomCode = Exstracted.Fields.Item("BomCode").Value;

                        result.Add(new AllowedItem()
                        {
                            ItemCode = Convert.ToString(ItemCode),
                            BillOfMaterialsCode = Convert.ToString(BomCode)
                        });

                        if (!string.IsNullOrEmpty(BomCode))
                            bomCodes.Add(BomCode);


                        Exstracted.MoveNext();
                        if ((I % 200) == 0 && ConnectionHolder.ConType == ConnectionType.DIAPI)
                            ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                    }

                    if (bomCodes.Count > 0)
                        result.AddRange(ExtractSemiGoods(bomCodes));

                }
            }

            return result;
        }

        /// <summary>
        /// Walks the structure recursively. Each batch of BOM codes returns items with their own
        /// BOM codes, and the non-empty ones are passed back into this method. Results from deeper
        /// levels follow each batch's rows, and recursion ends at a level that yields no BOM codes.
        /// </summary>
        private List<AllowedItem> ExtractSemiGoods(List<string> allowedBomCodes)
        {
            List<AllowedItem> result = new List<AllowedItem>(1);
            if (allowedBomCodes.Count > 0)
            {
                //we work at most on 1000 values at once

                foreach (var sqlSetupPart in GetSqlStatementPart2(allowedBomCodes))
                {
                    using (CTRecordset Exstracted = new CostingBaseQueries().GetRollUpAllowedSemiGoods("", sqlSetupPart))
                    {
                        int recordCount = Exstracted.RecordCount;
                        if (Exstracted.RecordCount == 0)
                            continue;

                        List<string> bomCodes = new List<string>(1);
                        for (int I = 0; I < recordCount; I++)
                        {
                            dynamic ItemCode = Exstracted.Fields.Item("ItemCode").Value;
                            dynamic BomCode = Exstracted.Fields.Item("BomCode").Value;

                            result.Add(new AllowedItem()
                            {
                                ItemCode = Convert.ToString(ItemCode),
                                BillOfMaterialsCode = Convert.ToString(BomCode)
                            });

                            if (!string.IsNullOrEmpty(BomCode))
                                bomCodes.Add(BomCode);

                            Exstracted.MoveNext();
                            // Messages are removed more often here, on rows 0, 50, 100 and so on,
                            // again only for the DI API connection type.
                            if ((I % 50) == 0 && ConnectionHolder.ConType == ConnectionType.DIAPI)
                                ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                        }

                        if (bomCodes.Count > 0)
                            result.AddRange(ExtractSemiGoods(bomCodes));

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one comma-separated list of quoted Unicode literals with no batching, doubling
        /// single quotes. For example, values A and O'B give N'A', N'O''B' on MSSQL and n'A',
        /// n'O''B' on other databases. Empty input returns an empty string.
        /// </summary>
        private string GetSqlStatementPart(List<string> values)
        {
            if (values.Count <= 0)
                return "";


            string unicodeStr = ConnectionHolder.DbType == DatabaseType.MSSQL ? "N" : "n";
            var sb = new StringBuilder();
            bool first = true;
            foreach (var val in values)
            {
                if (first)
                {
                    sb.Append($"{unicodeStr}'{val.Replace("'", "''")}'");
                    first = false;
                }
                else
                {
                    sb.Append($", {unicodeStr}'{val.Replace("'", "''")}'");
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Uses the same literal format as GetSqlStatementPart but splits it into parts of at most
        /// 1000 values. counter % step == 0 marks the first value of a part, which gets no leading
        /// comma. A part is closed at each multiple of 1000 or at the last value, so 2500 values
        /// give parts of 1000, 1000 and 500. Empty input returns a list holding one empty string.
        /// </summary>
        private List<string> GetSqlStatementPart2(List<string> values)
        {
            List<string> sqlParts = new List<string>(1);
            if (values.Count <= 0)
            {
                sqlParts.Add("");
                return sqlParts;
            }

            string unicodeStr = ConnectionHolder.DbType == DatabaseType.MSSQL ? "N" : "n";
            var sb = new StringBuilder();
            int counter = 0;
            int step = 1000;
            int allValues = values.Count;
            foreach (var val in values)
            {
                if (counter % step == 0)
                {
                    sb.Append($"{unicodeStr}'{val.Replace("'", "''")}'");
                }
                else
                {
                    sb.Append($", {unicodeStr}'{val.Replace("'", "''")}'");
                }

                counter = counter + 1;

                if (counter % step == 0 || counter == allValues)
                {
                    sqlParts.Add(sb.ToString());
                    sb = new StringBuilder();
                }
            }
            return sqlParts;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper disables after-resize handling, nothing happens.
                // Otherwise the helper handles the event first, and the layout resizer runs only
                // if the form is visible.
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {
                    Form Form = itemEvent.CurrentForm;
                    formRestoreAdjHelper.OnFormResize(Form, ref itemEvent);
                    if (Form.Visible)
                        formresizer.Resize(ref Form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from Environment.CurrentDirectory when the handler is
            // constructed, so it depends on the process's working directory at that moment.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Costing/CostRollUp/DORBEFEN_CostRollUpForm.xml");
        }
    }
}
