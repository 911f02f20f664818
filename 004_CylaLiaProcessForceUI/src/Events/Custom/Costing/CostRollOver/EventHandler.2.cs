/*
 * Drives the cost roll-over form, which copies item costs from one cost category to another. The
 * links open the bill of materials for the chosen item, and choose-from-list results fill the from
 * and to item fields. The warehouse matrix has check boxes that can be toggled one row at a time
 * or all at once from the header. The run button validates the extracted form data, then either
 * runs the dynamic-costing RollOverManager or the older RollOverPerformer. The dynamic path
 * records its settings in the configuration table, holds a transaction flag while it runs and
 * marks the run finished only when it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.DynamicCosting.Common;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.ProcessForce.API.DynamicCosting.RollOver;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Costing.Performers;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

using CylaLia.ProcessForce.Tools.DataTransferers;




namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollOver
{
    /// <summary>
    /// Hooks this handler to the form's events; HandleEvent then limits it to that form type.
    /// </summary>
    [EnableEvent("DORBEFEN_CostRollOver")]
    class EventHandler:ApplicationItemEvent
    {

        [Log(AttributeExclude = true)]
        public EventHandler()
        {
        }

        /// <summary>
        /// Runs before the link buttons act, so that the form can open a bill of materials in their
        /// place.
        /// </summary>
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The from link opens the bill of materials only when the item has a BOM with a
                // default revision; otherwise the event bubbles on and the link's own behaviour
                // runs.
                if (itemEvent.ItemUID == "FromLnk")
                {
                    try
                    {
                        var item_code = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx;
                        var revision_code = MaintainableItemUITools.GetDefaultRevision(item_code);

                        if (string.IsNullOrEmpty(new CostingBaseQueries().GetBomWithDefaultRevisionCode("", item_code)) == false)
                        {
                            FormOpener.OpenBillOfMaterials(item_code, revision_code);
                            // Setting the bubble event to false stops the link's own navigation,
                            // so only the bill of materials form opens.
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are registered and not rethrown, so a failed lookup leaves the
                        // form usable.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "ToLnk")
                {
                    try
                    {
                        var item_code = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx;
                        // Same check as the from link, but the BOM lookup runs before the revision
                        // lookup.
                        var default_bom = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", item_code);
                        var revision_code = MaintainableItemUITools.GetDefaultRevision(item_code);

                        if (!string.IsNullOrEmpty(default_bom))
                        {
                            FormOpener.OpenBillOfMaterials(item_code, revision_code);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the item code from the first selected row of a choose-from-list into the from or
        /// to item field, chosen by the list's UID.
        /// </summary>
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    IChooseFromListEvent cflEvent = itemEvent.CFL_Event;

                    // A cancelled list has no selected rows, so the fields keep their values.
                    if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                    {
                        if (cflEvent.ChooseFromListUID == "CFL_FromItemCode")
                        {
                            IUserDataSource userDataSource = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm");
                            userDataSource.ValueEx = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                        }
                        else if (cflEvent.ChooseFromListUID == "CFL_ToItemCode")
                        {
                            IUserDataSource userDataSource = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm");
                            userDataSource.ValueEx = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the warehouse check boxes, the close button, the run button and the item
        /// properties button, each after the click has been processed.
        /// </summary>
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
           

            try
            {
                if (itemEvent.ItemUID == "WhsMtx")
                {
                    if (itemEvent.ColUID == "Choose")
                    {
                        Form form = itemEvent.CurrentForm;
                        DataTable warehousesDataTable = form.DataSources.DataTables.Item("Warehouses");
                        // Row 0 is the column header, so clicking it sets the same value on every
                        // row of the warehouse data table.
                        if (itemEvent.Row == 0)//from header
                        {
                            // Based on the table's current checking status, every row is cleared
                            // to N; otherwise every row is set to Y.
                            if (CostRollOverTools.GetCheckingStatus(warehousesDataTable, "Choose"))
                            {
                                for (int i = 0; i < warehousesDataTable.Rows.Count; ++i)
                                {
                                    warehousesDataTable.SetValue("Choose", i, "N");
                                }
                            }
                            else
                            {
                                for (int i = 0; i < warehousesDataTable.Rows.Count; ++i)
                                {
                                    warehousesDataTable.SetValue("Choose", i, "Y");
                                }
                            }

                            ((form.Items.Item("WhsMtx").Specific as Matrix) as IMatrix).LoadFromDataSourceEx();
                        }
                        else if (itemEvent.Row <= warehousesDataTable.Rows.Count)
                        {
                            if (warehousesDataTable.GetValue("Choose", itemEvent.Row - 1) == "Y")
                            {
                                warehousesDataTable.SetValue("Choose", itemEvent.Row - 1, "N");
                            }
                            else
                            {
                                warehousesDataTable.SetValue("Choose", itemEvent.Row - 1, "Y");
                            }
                        }
                    }
                }
                else if(itemEvent.ItemUID == "2")//Close
                {
                    itemEvent.CurrentForm.Close();
                }
                else if (itemEvent.ItemUID == "RunBtn")
                {
                    Form form = itemEvent.CurrentForm;
                    CostRollOverDataExtractor cRODataExtractor = new CostRollOverDataExtractor();

                    // Uses the item property filter bound to this form's UID. If extraction fails,
                    // only the extraction failure message is shown.
                    if (cRODataExtractor.ExtractData(form,ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true)))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_RollOverStarted");
                        //validate from and to categories
                        if (cRODataExtractor.FromCostCategory == cRODataExtractor.ToCostCategory)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_CategoriesMustBeDifferentError");
                            return;
                        }

                        // Both roll-over paths need at least one item, so an empty selection stops
                        // here.
                        if (cRODataExtractor.Items.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_NoItemsAreDefined");
                            return;
                        }

                        // Warehouses are required only when item cost is managed per warehouse.
                        if (ItemCostingTools.GetItemCostWarehouseManagementState())
                        {
                            if(cRODataExtractor.Warehouses == null || cRODataExtractor.Warehouses.Count == 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_NoWarehousesAreDefined");
                                return;
                            }
                        }

                        if (DynamicCostingDataManager.IsDynamicCostingEnabled(""))//new costing
                        {
                            
                            DataSource dataSources = form.DataSources;
                            UserDataSources userDataSources = dataSources.UserDataSources;

                            UserDataSource frItmuds = userDataSources.Item("FrItm");
                            UserDataSource toItmuds = userDataSources.Item("ToItm");
                            UserDataSource itmGrpCduds = userDataSources.Item("ItmGrpCd");

                            string itemProperties = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);

                            // The settings are stored with a start time and an unfinished flag
                            // before the data layer check. A run that is refused or fails
                            // therefore leaves U_ROFinished as N.
                            SaveRollOverConfiguration(frItmuds.ValueEx, toItmuds.ValueEx, itmGrpCduds.ValueEx.ToString(), itemProperties,
                                GetWarehousesSqlStatement(cRODataExtractor.Warehouses),cRODataExtractor.FromCostCategory,cRODataExtractor.ToCostCategory);

                            // Dynamic costing needs the data layer. When it is not initialised,
                            // three error messages are shown and nothing runs.
                            if (DataLayer.GetLayerState("") != DataLayerState.Ok)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            }
                            else
                            {
                                RollOverManager rollOverManager = null;

                                ProgressBar progressBar = null;
                                // A progress bar exists only for an add-in connection. The finally
                                // block stops and releases it only when it was created.
                                if (ConnectionHolder.ConType == CylaLia.Core.Connection.ConnectionType.AddIn)
                                {
                                    progressBar = ConnectionHolder.Application.StatusBar.CreateProgressBar(
                                        "", 5000, false);
                                    progressBar.Value = 0;
                                }
                                // The transaction checker keeps a shared status that stops two
                                // roll-overs from running at once. gotTransaction records whether
                                // this run set it, so only this run erases it.
                                TransactionChecker transactionChecker = new TransactionChecker("");
                                bool gotTransaction = false;
                                bool rollOverFinishedProperly = false;
                                try
                                {
                                    if (transactionChecker.GetStatus()==false)
                                    {
                                        transactionChecker.SetStatus(TransactionEngineType.ServiceLayer);
                                        gotTransaction = true;
                                    }
                                    else//there is open transaction
                                    {
                                        // An open status with no connection id, or with a
                                        // connection that is no longer alive, is taken over. A
                                        // live one blocks the run.
                                        if (string.IsNullOrEmpty(transactionChecker.ConnectionId) || transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId)==false)
                                        {
                                            transactionChecker.SetStatus(TransactionEngineType.ServiceLayer);
                                            gotTransaction = true;
                                        }
                                        else
                                        {
                                            StatusBarTools.DisplayMessage("RollOver_CannotStartAsThereAreAlreadyOpenedTransaction", transactionChecker.GetEngineName(),transactionChecker.ConnectionHostName,transactionChecker.ConnectionId);
                                            // This return still runs the finally block. Because
                                            // gotTransaction is false there, the other run's
                                            // status is kept and only the COM objects are
                                            // released.
                                            return;
                                        }
                                    }

                                    // The item group text is converted with Convert.ToInt32, so a
                                    // non-numeric group throws here and is reported by the catch
                                    // below.
                                    rollOverManager =
                                        new RollOverManager("", frItmuds.ValueEx, toItmuds.ValueEx,
                                            Convert.ToInt32(itmGrpCduds.ValueEx), cRODataExtractor.FromCostCategory, cRODataExtractor.ToCostCategory, cRODataExtractor.Warehouses, itemProperties, cRODataExtractor.IsResourceCostingRollOverEnabled);
                                    
                                    try
                                    {

                                        // Messages are both shown and logged to file, and
                                        // Initialize must be called before Execute.
                                        rollOverManager.DisplayMessages = true;
                                        rollOverManager.LogMessagesToFile = true;
                                        rollOverManager.Initialize(null);
                                        rollOverManager.Execute(null);
                                    }
                                    finally
                                    {
                                        // The manager is disposed even when Execute throws, before
                                        // the outer catch reports the error.
                                        rollOverManager.Dispose();
                                        
                                    }
                                    
                                    
                                    (ConnectionHolder.Application.StatusBar as IStatusBar).SetText(
                                        Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverSuccess"),
                                        BoMessageTime.bmt_Short,
                                        BoStatusBarMessageType.smt_Success);
                                    
                                    rollOverFinishedProperly = true;
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                                    // When the manager has built inventory revaluation XML, that
                                    // XML is also registered so the failed document can be
                                    // inspected.
                                    if(rollOverManager != null && string.IsNullOrEmpty(rollOverManager.InventoryRevaluationXmlDefinition) ==false)
                                    {
                                        ExceptionHandler.RegisterError(
                                            Translation.GetTranslatedMessage(
                                                "CostRollOver_InventoryRevaluationXmlData",
                                                rollOverManager.InventoryRevaluationXmlDefinition), true);
                                    }
                                    (ConnectionHolder.Application.StatusBar as IStatusBar).SetText(
                                        ex.Message,
                                        BoMessageTime.bmt_Short,
                                        BoStatusBarMessageType.smt_Error);
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_RollOverFailure");
                                }
                                finally
                                {
                                    // Cleanup runs on success, failure and the early return alike.
                                    // The COM wrappers are released from the most specific to the
                                    // data sources that own them.
                                    if (gotTransaction)
                                    {
                                        transactionChecker.EraseStatus();
                                    }
                                    if (progressBar != null)
                                    {
                                        progressBar.Stop();
                                        Memory.ReleaseComObject(progressBar);
                                    }

                                    Memory.ReleaseComObject(itmGrpCduds);
                                    Memory.ReleaseComObject(toItmuds);
                                    Memory.ReleaseComObject(frItmuds);
                                    Memory.ReleaseComObject(userDataSources);
                                    Memory.ReleaseComObject(dataSources);
                                }
                                
                                // Only a successful run shows the message box and sets the
                                // finished flag in the configuration table.
                                if (rollOverFinishedProperly == false)
                                {
                                    return;
                                }
                                ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverSuccess"));
                                UpdateRollOverConfiguration();
                            }
                            

                            return;
                        }

                        

                        // Older costing path. The performer returns a Result instead of throwing,
                        // and its failure is registered under the failure message.
                        CylaLia.Core.Exceptions.Result result = new RollOverPerformer(string.Empty, cRODataExtractor.Items, cRODataExtractor.Warehouses,
                            cRODataExtractor.FromCostCategory, cRODataExtractor.ToCostCategory).RollOver(cRODataExtractor.IsResourceCostingRollOverEnabled);

                        if (!result.Success)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_RollOverFailure");
                            result.Register(Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverFailure"));

                        }
                        else
                        {
                            (ConnectionHolder.Application.StatusBar as IStatusBar).SetText(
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
                    // Opens the item properties selector and binds it to this form, so that later
                    // property queries for this form's UID reflect the selection.
                    Form form = itemEvent.CurrentForm;
             
                    // The editor form's UID is only known after it loads, so binding has to follow
                    // LoadForm.
                    Form EditorForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                    string EFUID = EditorForm.UniqueID;
                    ItemPropertiesDataTransferer.BindForms(FormUID, EFUID);//from,to
                    
                    ItemPropertiesFormData.LoadData(EditorForm,form.TypeEx);
                }

            }
            catch (Exception e)
            {

                // Rethrows unchanged, so errors outside the inner handlers reach the caller.
                throw;
            }
            
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from the DORBEFEN_CostRollOver form type are handled.
                return itemEvent.FormTypeEx == "DORBEFEN_CostRollOver";
            }
            catch (Exception e)
            {
                throw;
            }
        }
        

        /// <summary>
        /// Writes the roll-over settings into the configuration row with Code '1' as one UPDATE
        /// built by string.Format. Placeholders {0} to {7} are the values and {8} is the Unicode
        /// literal prefix.
        /// </summary>
        private void SaveRollOverConfiguration(string itemCodeFrom, string itemCodeTo, string itemGroup, string itemProperties, string warehouses, string sourceCostCategory, string targetCostCategory)
        {
            // The prefix is N for MSSQL and n for other databases; it marks each value as a
            // Unicode string literal.
            string nvarQuoteSign = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "N" : "n";

            string query = string.Format("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_ROItemFrom\" = {8}'{0}', \"U_ROItemTo\" = {8}'{1}', \"U_ROItemGroup\" = {8}'{2}', \"U_ROItemProperties\" = {8}'{3}', \"U_ROWarehouses\" = {8}'{4}', \"U_ROSourceCostCtg\" = {8}'{5}', \"U_ROTargetCostCtg\" = {8}'{6}', \"U_ROStartDateTime\" = {8}'{7}', \"U_ROFinished\" = {8}'N' WHERE \"Code\" = {8}'1'",
                EscapeSqlValue(itemCodeFrom),EscapeSqlValue(itemCodeTo),EscapeSqlValue(itemGroup),itemProperties.Replace("'","''"),warehouses, EscapeSqlValue(sourceCostCategory), EscapeSqlValue(targetCostCategory), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), nvarQuoteSign);

            SAPbobsCOM.Recordset recordSet = CylaLia.Core.Connection.ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
            // The recordset is released in the finally block even when DoQuery throws; the
            // exception still reaches the caller.
            try
            {
                recordSet.DoQuery(query);
            }
            finally
            {
                Memory.ReleaseComObject(recordSet);
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a SQL string literal. For
        /// example, A'B becomes A''B. Null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Marks the roll-over as finished. It is called only after the dynamic costing run
        /// succeeds.
        /// </summary>
        private void UpdateRollOverConfiguration()
        {
            // This UPDATE has no WHERE clause, so it sets U_ROFinished on every row of
            // @DORBEFEN_CONFIG, not only on Code '1'.
            string nvarQuoteSign = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "N" : "n";

            string query = string.Format("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_ROFinished\" = {0}'Y'", nvarQuoteSign);

            SAPbobsCOM.Recordset recordSet = CylaLia.Core.Connection.ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
            try
            {
                recordSet.DoQuery(query);
            }
            finally
            {
                Memory.ReleaseComObject(recordSet);
            }
        }

        /// <summary>
        /// Builds the warehouse list that is stored as text in U_ROWarehouses, written so that it
        /// lands inside SaveRollOverConfiguration's quoted literal.
        /// </summary>
        private string GetWarehousesSqlStatement(List<string> warehouses)
        {
            string nvarQuoteSign = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "N" : "n";

            if (ItemCostingRestorationManager.IsItemCostManagedByWarehouses==false)
            {
                // When cost is not managed by warehouses, the list is the single value ALL,
                // whatever warehouses were passed in.
                return string.Format("{0}''ALL''",nvarQuoteSign);
            }

            bool isFirst = true;
            StringBuilder warehousesBuilder = new StringBuilder();
            // Empty or null entries are skipped, and only the entries that are kept are
            // comma-separated. If every entry is empty, the result is an empty string.
            foreach (string warehouse in warehouses)
            {
                if (!string.IsNullOrEmpty(warehouse))
                {
                    if (isFirst)
                    {
                        // Escaping twice is needed because the list is embedded in an outer
                        // literal. For example, with MSSQL, warehouse W'2 becomes N''W''''2'' here
                        // and is stored as N'W''2', which is itself a valid SQL list item.
                        warehousesBuilder.Append(string.Format("{0}''{1}''", nvarQuoteSign, EscapeSqlValue(EscapeSqlValue(warehouse))));
                        isFirst = false;
                    }
                    else
                    {
                        warehousesBuilder.Append(string.Format(", {0}''{1}''", nvarQuoteSign, EscapeSqlValue(EscapeSqlValue(warehouse))));
                    }
                }
            }

            return warehousesBuilder.ToString();
        }
    }
}
