/*
 * Handles the item events of the cost roll-over form. The link buttons open the BOM of the
 * selected from-item or to-item. Choose-from-list picks fill those item codes, and the warehouse
 * matrix toggles rows to include. The run button extracts and checks the form data, then copies
 * costs from one cost category to another. When dynamic costing is enabled, this goes through
 * RollOverManager: the run settings are first stored in the config table with U_ROFinished 'N', a
 * shared transaction status blocks concurrent engines, and 'Y' is written after success. Otherwise
 * RollOverPerformer runs on the extracted item list. The properties button opens an item property
 * selector form whose result feeds the SQL filter used by the run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Costing.Performers;
using CylaLia.ProcessForce.API.DynamicCosting.Common;
using CylaLia.ProcessForce.API.DynamicCosting.RollOver;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using SAPbobsCOM;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;
using Convert = System.Convert;
using DateTime = System.DateTime;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollOver
{
    [EnableEvent("DORBEFEN_CostRollOver")]
    internal class EventHandler : ApplicationItemEvent
    {
        #region empty_constructor

        /// <summary>
        /// Sets up the resize layout and the restore-adjust helper once, when the handler is
        /// created.
        /// </summary>
        public EventHandler()
        {
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        #endregion

        #region ON_ITEM_PRESSED

        /// <summary>
        /// For the from and to link arrows, looks up the BOM with the default revision for the
        /// chosen item and opens it instead of the standard link target.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "FromLnk")
            {
                try
                {
                    var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx;
                    var revCode = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode);
                    // When no BOM revision is found, the event is left to bubble, so the standard
                    // link behavior runs.
                    if (string.IsNullOrEmpty(revCode)) return;
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", revCode, API.Core.ObjectTypes.BOM, false);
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
                    var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx;
                    var revCode = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode);
                    if (string.IsNullOrEmpty(revCode)) return;
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", revCode, API.Core.ObjectTypes.BOM, false);
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        #endregion

        #region ON_CHOOSE_FROM_LIST_AFTER

        /// <summary>
        /// Only the ItemCode of the first selected row is taken. A null or empty selection changes
        /// nothing. The else binds to the inner list-id check.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                if (chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0)
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_FromItemCode")
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx =
                            chooseFromListEvent.SelectedObjects.GetValue("ItemCode", 0);
                    else if (chooseFromListEvent.ChooseFromListUID == "CFL_ToItemCode")
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx =
                            chooseFromListEvent.SelectedObjects.GetValue("ItemCode", 0);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #endregion

        #region ON_ITEM_PRESSED

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "WhsMtx")
            {
                if (itemEvent.ColUID == "Choose")
                {
                    Form frm = itemEvent.CurrentForm;
                    DataTable warehousesDT = frm.DataSources.DataTables.Item("Warehouses");
                    // Row 0 is the column header, and a click there sets all rows at once. If
                    // GetCheckingStatus reports true for the Choose column, every row becomes "N".
                    // Otherwise every row becomes "Y". The matrix is then reloaded to show the new
                    // values.
                    if (itemEvent.Row == 0)
                    {
                        if (CostRollOverTools.GetCheckingStatus(warehousesDT, "Choose"))
                        {
                            for (int row = 0; row < warehousesDT.Rows.Count; row++)
                            {
                                warehousesDT.SetValue("Choose", row, "N"); // setValue N
                            }
                        }
                        else
                        {
                            for (int row = 0; row < warehousesDT.Rows.Count; row++)
                            {
                                warehousesDT.SetValue("Choose", row, "Y"); // setValue Y
                            }
                        }

                        ((Matrix) frm.Items.Item("WhsMtx").Specific).LoadFromDataSourceEx(false);
                    }
                    else
                    {
                        // Matrix rows start at 1, so clicking row 2 toggles data table row 1. Rows
                        // past the table's end are ignored.
                        if (itemEvent.Row > warehousesDT.Rows.Count) return;
                        if (warehousesDT.GetValue("Choose", itemEvent.Row - 1) == "Y")
                        {
                            warehousesDT.SetValue("Choose", itemEvent.Row - 1, "N");
                        }
                        else
                        {
                            warehousesDT.SetValue("Choose", itemEvent.Row - 1, "Y");
                        }
                    }
                }
            }
            else if (itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
            else if (itemEvent.ItemUID == "RunBtn")
            {
                Form form = itemEvent.CurrentForm;
                CostRollOverDataExtractor extractor = new CostRollOverDataExtractor();
                // The extractor reads items, warehouses, categories and the resource-costing flag
                // from the form, filtered by the property query bound to this form.
                if (extractor.ExtractData(form, ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true)))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_RollOverStarted");

                    // The checks stop the run in this order: identical categories, then no items,
                    // then no warehouses when item cost is managed by warehouse.
                    if (extractor.FromCostCategory == extractor.ToCostCategory)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_CategoriesMustBeDifferentError");
                        return;
                    }

                    if (extractor.Items.Count == 0)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_NoItemsAreDefined");
                        return;
                    }

                    if (ItemCostingTools.GetItemCostWarehouseManagementState())
                    {
                        if (extractor.Warehouses == null || extractor.Warehouses.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_NoWarehousesAreDefined");
                            return;
                        }
                    }

                    if (DynamicCostingDataManager.IsDynamicCostingEnabled(""))
                    {
                        #region DC NewCosting

                        string fromCostCategory = extractor.FromCostCategory;
                        string toCostCategory = extractor.ToCostCategory;
                        DataSource dataSources = form.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource itemCodeFromSource = userDataSources.Item("FrItm");
                        UserDataSource itemCodeToSource = userDataSources.Item("ToItm");
                        UserDataSource itemGroupSource = userDataSources.Item("ItmGrpCd");
                        string itemProperties = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);
                        string itemCodeFrom = itemCodeFromSource.ValueEx;
                        string itemCodeTo = itemCodeToSource.ValueEx;
                        string itemGroup = itemGroupSource.ValueEx;

                        // The settings are written, with U_ROFinished set to 'N', before the
                        // data-layer and transaction checks. So they are recorded even when the
                        // run is refused below. Because this call sits outside the try, a database
                        // error here leaves the handler.
                        SaveRollOverConfiguration(itemCodeFrom, itemCodeTo, itemGroup, itemProperties,
                            GetWarehousesSqlStatement(extractor.Warehouses),
                            fromCostCategory, toCostCategory);

                        if (DataLayer.GetLayerState("") != DataLayerState.Connected)
                        {
                            StatusBarTools.DisplayErrorMessage(
                                "DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage(
                                "DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            return;
                        }

                        RollOverManager rom = null;

                        ProgressBar progressBar = null;
                        if (ConnectionHolder.ConType == ConnectionType.UI)
                        {
                            // The bar is created only for a UI connection; the finally block stops
                            // it only when it was created.
                            progressBar = ConnectionHolder.Application.StatusBar.CreateProgressBar("", 5000, false);
                            progressBar.Value = 0;
                        }

                        // TransactionChecker holds a shared status of a running costing engine,
                        // along with its connection id and host name.
                        TransactionChecker transactionChecker = new TransactionChecker("");

                        bool isTransactionStartedBySelf = false;
                        bool isSuccess = false;

                        try
                        {
                            #region AVOID_CONCURRENT_TRANSACTIONS

                            if (transactionChecker.GetStatus())
                            {
                                // Identify transaction is abandoned (Non existing connection Id) or not.
                                if (string.IsNullOrEmpty(transactionChecker.ConnectionId) ||
                                    !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                                {
                                    // Taking over an abandoned status also marks it as ours, so
                                    // the finally block erases it afterwards.
                                    transactionChecker.SetStatus(TransactionEngineType.RollOver);
                                    isTransactionStartedBySelf = true;
                                }
                                else
                                {
                                    // Another engine holds a live transaction, so the run is
                                    // refused. The finally block still runs, but it leaves that
                                    // status in place because it was not set here.
                                    StatusBarTools.DisplayMessage(
                                        "RollOver_CannotStartAsThereAreAlreadyOpenedTransaction",
                                        transactionChecker.GetEngineName(),
                                        transactionChecker.ConnectionHostName,
                                        transactionChecker.ConnectionId
                                        );
                                    return;
                                }
                            }
                            else
                            {
                                transactionChecker.SetStatus(TransactionEngineType.RollOver);
                                isTransactionStartedBySelf = true;
                            }

                            #endregion

                            // Convert.ToInt32 throws on a non-numeric item group. That lands in
                            // the catch below and is reported as a roll-over failure.
                            rom = new RollOverManager("", itemCodeFrom, itemCodeTo,
                                Convert.ToInt32(itemGroup),
                                fromCostCategory, toCostCategory,
                                extractor.Warehouses,
                                itemProperties, extractor.IsResourceCostingRollOverEnabled);

                            // The inner finally disposes the manager even when Initialize or
                            // Execute throws. The exception then reaches the outer catch.
                            try
                            {
                                #region CONSOLE_LOGGING

                                rom.DisplayMessages = true;
                                rom.LogMessagesToFile = true;

                                #endregion

                                // Initialize must run before Execute.
                                rom.Initialize();
                                rom.Execute();
                            }
                            finally
                            {
                                rom.Dispose();
                            }

                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverSuccess"),
                                BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Success);

                            isSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);

                            // If an inventory revaluation XML was built before the failure, it is
                            // logged as well so the failed posting can be examined.
                            if (rom != null && !string.IsNullOrEmpty(rom.InventoryRevaluationXmlDefinition))
                            {
                                ExceptionHandler.RegisterError(
                                    Translation.GetTranslatedMessage("CostRollOver_InventoryRevaluationXmlData",
                                        rom.InventoryRevaluationXmlDefinition), true);
                            }

                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_RollOverFailure");
                        }
                        finally
                        {
                            #region AVOID_CONCURRENT_TRANSACTIONS

                            // The status is erased only when this run set or took it over, so a
                            // refused run never clears another engine's status.
                            if (isTransactionStartedBySelf) transactionChecker.EraseStatus();

                            #endregion

                            progressBar?.Stop();

                            Memory.ReleaseComObject(progressBar);
                            Memory.ReleaseComObject(itemGroupSource);
                            Memory.ReleaseComObject(itemCodeToSource);
                            Memory.ReleaseComObject(itemCodeFromSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }

                        // This runs after the finally block, so the message box appears only once
                        // the transaction status is released. U_ROFinished becomes 'Y' only on
                        // success.
                        if (isSuccess)
                        {
                            ConnectionHolder.Application.MessageBox(
                                Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverSuccess"), 1, "Ok");
                            UpdateRollOverConfiguration();
                        }

                        #endregion
                    }
                    else
                    {
                        // The path without dynamic costing works directly on the extracted item
                        // list. It does not touch the config table or the transaction status.
                        RollOverPerformer rp = new RollOverPerformer(string.Empty, extractor.Items, extractor.Warehouses,
                            extractor.FromCostCategory, extractor.ToCostCategory);
                        Result result = rp.RollOver(extractor.IsResourceCostingRollOverEnabled);

                        if (!result.Success)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_RollOverFailure");
                            result.Register(Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverFailure"));
                            return;
                        }

                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverSuccess"),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Success);
                    }
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_DataExtractionFailed");
                }
            }
            else if (itemEvent.ItemUID == "PrpsBtn")
            {
                Form frm = itemEvent.CurrentForm;
                // Binding this form to the selector lets GetSqlQuery(FormUID, true) later return
                // the properties chosen there.
                Form cpForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                string selectorForm = cpForm.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, selectorForm);
                ItemPropertiesFormData.LoadData(cpForm, frm.TypeEx);
            }
        }

        #endregion

        #region handle_events

        /// <summary>
        /// Overwrites the roll-over settings in the config row with Code '1', storing the start
        /// time as yyyy-MM-dd HH:mm:ss and U_ROFinished as 'N'.
        /// </summary>
        private void SaveRollOverConfiguration(string itemCodeFrom, string itemCodeTo, string itemGroup,
            string itemProperties, string warehouses, string sourceCostCategory, string targetCostCategory)
        {
            // Every literal gets the prefix chosen here ("N" for HANA, "n" otherwise) through the
            // {8} placeholder, making it a national-character literal.
            var isHana = ConnectionHolder.DbType == DatabaseType.HANADB ? "N" : "n";

            // Single quotes in values are doubled, so an item code A'1 becomes 'A''1'. The
            // warehouses text is inserted as is, because GetWarehousesSqlStatement has already
            // escaped it for this outer literal.
            string sql =
                string.Format(
                    "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_ROItemFrom\" = {8}'{0}', \"U_ROItemTo\" = {8}'{1}', \"U_ROItemGroup\" = {8}'{2}', \"U_ROItemProperties\" = {8}'{3}', \"U_ROWarehouses\" = {8}'{4}', \"U_ROSourceCostCtg\" = {8}'{5}', \"U_ROTargetCostCtg\" = {8}'{6}', \"U_ROStartDateTime\" = {8}'{7}', \"U_ROFinished\" = {8}'N' WHERE \"Code\" = {8}'1'",
                    EscapeSqlValue(itemCodeFrom), EscapeSqlValue(itemCodeTo), EscapeSqlValue(itemGroup),
                    itemProperties.Replace("'", "''"), warehouses,
                    EscapeSqlValue(sourceCostCategory),
                    EscapeSqlValue(targetCostCategory), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), isHana);

            Recordset rs =
                ConnectionHolder.GetCompany("").GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            // The recordset is released even when DoQuery throws, and the exception then goes to
            // the caller.
            try
            {
                rs.DoQuery(sql);
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// A null value is returned unchanged. Otherwise each single quote is doubled.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Sets U_ROFinished to 'Y' on every row of the config table.
        /// </summary>
        private void UpdateRollOverConfiguration()
        {
            var isHana = ConnectionHolder.DbType == DatabaseType.HANADB ? "N" : "n";

            string sql = string.Format(
                "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_ROFinished\" = {0}'Y'", isHana);

            Recordset rs =
                ConnectionHolder.GetCompany("").GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                rs.DoQuery(sql);
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Builds a comma-separated list of prefixed, quoted warehouse codes, written to be stored
        /// as text inside the outer literal of SaveRollOverConfiguration. When item cost is not
        /// managed by warehouse, it returns the single entry ALL.
        /// </summary>
        private string GetWarehousesSqlStatement(List<string> warehouses)
        {
            var isHana = ConnectionHolder.DbType == DatabaseType.HANADB ? "N" : "n";
            if (ItemCostingRestorationManager.IsItemCostManagedByWarehouses == false)
                return string.Format("{0}''ALL''", isHana);

            bool isFirst = true;
            var statement = new StringBuilder();

            // Empty codes are skipped, and if every code is empty the result is an empty string.
            // Escaping twice lets the text survive the outer literal. For example, ["01", "",
            // "W'2"] gives N''01'', N''W''''2'', which is stored as N'01', N'W''2'.
            foreach (var warehouse in warehouses)
            {
                if (!String.IsNullOrEmpty(warehouse))
                {
                    if (isFirst)
                    {
                        statement.Append(string.Format("{0}''{1}''", isHana, EscapeSqlValue(EscapeSqlValue(warehouse))));
                        isFirst = false;
                    }
                    else
                    {
                        statement.Append(string.Format(", {0}''{1}''", isHana, EscapeSqlValue(EscapeSqlValue(warehouse))));
                    }
                }
            }

            return statement.ToString();
        }

        /// <summary>
        /// Only events from the cost roll-over form reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_CostRollOver");
        }

        #endregion

        public void InitializeFormResizeInfo()
        {
            // The layout path is resolved from the process's current directory, so it depends on
            // where the application was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Costing/CostRollOver/DORBEFEN_CostRollOverForm.xml");
        }
    }
}
