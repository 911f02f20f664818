/*
 * Runs the cost roll-over form: it copies costs from one cost category to another for a range of
 * items, optionally limited to chosen warehouses and item properties. Item events on the form
 * choose the items and warehouses, open the related bill of materials, and launch the run from the
 * Run button. Before a run starts, its parameters are written to the configuration row with an
 * unfinished flag. A shared transaction status then keeps a second engine from starting while this
 * one is active. A successful run sets the finished flag to 'Y'.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.Common;
using CylaLia.ProcessForce.API.DynamicCosting.RollOver;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.DataTransferers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollOver
{
    /// <summary>
    /// Binds this handler to the roll-over form type; HandleEvent checks the same form type again
    /// for each event.
    /// </summary>
    [EnableEvent("DORBEFEN_CostRollOver")]
    internal class EventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout from the form XML under the current working directory, so the
        /// file must exist relative to wherever the add-on was started.
        /// </summary>
        public EventHandler()
        {
            InitializeFormResizeInfo();
			this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Both link buttons open the bill of materials for the chosen item at its default
        /// revision. If no BOM is found, the method returns while the event still bubbles, so the
        /// client's own link handling goes ahead.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "FromLnk")
                {
                    try
                    {
                        string itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx;
                        // The revision is fetched before the BOM check, so a lookup error here is
                        // reported through the catch below even when no BOM exists.
                        string revisionCode = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintainableItemTools.GetDefaultRevision("", itemCode);
                        if (string.IsNullOrEmpty(new CylaLia.ProcessForce.API.Queries.CostingQueries.CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode)))
                        {
                            return;
                        }
                        FormOpener.OpenBillOfMaterials(itemCode, revisionCode, false);
                        // Cancels the client's own handling of the link press, because the BOM
                        // form has already been opened here.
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
                        string itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx;
                        // An empty or null BOM code means the item has no BOM with a default
                        // revision, and nothing is opened.
                        string bomCode = new CylaLia.ProcessForce.API.Queries.CostingQueries.CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode);
                        string revisionCode = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintainableItemTools.GetDefaultRevision("", itemCode);
                        if (string.IsNullOrEmpty(bomCode))
                        {
                            return;
                        }
                        FormOpener.OpenBillOfMaterials(itemCode, revisionCode, false);
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Only row 0 of the selection is read. With several items picked, only the first ItemCode
        /// reaches the FrItm or ToItm user data source.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
				try
				{
					ChooseFromListEvent evnt = itemEvent.CFL_Event;
					if (evnt.SelectedObjects != null && evnt.SelectedObjects.Rows.Count > 0)
					{
						if (evnt.ChooseFromListUID == "CFL_FromItemCode")
						{
							itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx = evnt.SelectedObjects.GetValue("ItemCode", 0);
						}
						else if (evnt.ChooseFromListUID == "CFL_ToItemCode")
						{
							itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx = evnt.SelectedObjects.GetValue("ItemCode", 0);
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
			}
			catch
			{
				throw;
			}
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The Choose column of the warehouse matrix is a check column backed by the
                // Warehouses data table. Its values are stored as "Y" or "N".
                if (itemEvent.ItemUID == "WhsMtx")
                {
                    if(itemEvent.ColUID == "Choose")
                    {
                        Form form = itemEvent.CurrentForm;
                        DataTable warehousesDataTable = form.DataSources.DataTables.Item("Warehouses");

                        // Row 0 is a click on the column header and acts as a select-all toggle.
                        // If the helper reports the column as checked, every row is cleared;
                        // otherwise every row is set.
                        if (itemEvent.Row == 0) //header click
                        {
                            if(CostRollOverTools.GetCheckingStatus(warehousesDataTable, "Choose"))
                            {
                                //Uncheck ALL
                                for(int i = 0; i < warehousesDataTable.Rows.Count; i++)
                                {
                                    warehousesDataTable.SetValue("Choose", i, "N");
                                }
                            }
                            else
                            {
                                //Check ALL
                                for (int i = 0; i < warehousesDataTable.Rows.Count; i++)
                                {
                                    warehousesDataTable.SetValue("Choose", i, "Y");
                                }
                            }
                            (form.Items.Item("WhsMtx").Specific as Matrix).LoadFromDataSourceEx();
                        }
                        else
                        {
                            // Matrix rows start at 1 and data table rows at 0, so matrix row 3
                            // flips data table index 2. Rows past the table's row count are
                            // ignored.
                            if (itemEvent.Row <= warehousesDataTable.Rows.Count) // not a fake row
                            {
                                if (warehousesDataTable.GetValue("Choose", itemEvent.Row - 1) == "Y")
									warehousesDataTable.SetValue("Choose", itemEvent.Row - 1, "N");
								else
									warehousesDataTable.SetValue("Choose", itemEvent.Row - 1, "Y");
                            }
                        }

                    }

                }
                else if (itemEvent.ItemUID == "2")
                {
                    // Item "2" closes the form.
                    itemEvent.CurrentForm.Close();
                }
                else if (itemEvent.ItemUID == "RunBtn")
                {
                    Form form = itemEvent.CurrentForm;
                    CostRollOverDataExtractor customData = new CostRollOverDataExtractor();

                    // ExtractData reads the form, with the item-property conditions chosen in the
                    // properties selector, into customData. If it returns false, the run stops
                    // with an extraction-failed message.
                    if(customData.ExtractData(form, ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true)))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_RollOverStarted");
                        // The source and target categories must differ, at least one item must be
                        // selected, and warehouses are required when item cost is managed per
                        // warehouse.
                        if (customData.FromCostCategory == customData.ToCostCategory)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_CategoriesMustBeDifferentError");
                            return;
                        }

                        if (customData.Items.Count == 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_NoItemsAreDefined");
                            return;
                        }

                        if (ProcessForce.UI.Events.Custom.Costing.ItemCosting.ItemCostingTools.GetItemCostWarehouseManagementState())
                        {
                            if (customData.Warehouses == null || customData.Warehouses.Count == 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_NoWarehousesAreDefined");
                                return;
                            }
                        }

                        SAPbouiCOM.DataSources dsources = form.DataSources;
                        SAPbouiCOM.UserDataSources udsources = dsources.UserDataSources;

                        SAPbouiCOM.UserDataSource FrItmDS = udsources.Item("FrItm");
                        SAPbouiCOM.UserDataSource ToItmDS = udsources.Item("ToItm");
                        SAPbouiCOM.UserDataSource ItmGrpDS = udsources.Item("ItmGrpCd");
                        string itemPropertiesConditions = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);

                        // save configuration
                        SaveRollOverConfiguration(FrItmDS.ValueEx, ToItmDS.ValueEx, ItmGrpDS.ValueEx.ToString(),
                            itemPropertiesConditions, GetWarehousesSqlStatement(customData.Warehouses, ""), customData.FromCostCategory, customData.ToCostCategory);

                        // The roll-over engine needs the data layer to be initialized. Otherwise
                        // three status messages are shown and nothing runs.
                        if (DataLayer.GetLayerState("") != DataLayerState.Initialized)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            return;
                        }

                        RollOverManager rollOver = null;
                        ProgressBar pbr = null;

                        // The progress bar is only created when the connection type is NonUITest.
                        if (ConnectionHolder.ConType == ConnectionType.NonUITest)
                        {
                            pbr = ConnectionHolder.Application.StatusBar.CreateProgressBar("", 5000, false);
                            pbr.Value = 0;
                        }


                        TransactionChecker transactionChecker = new TransactionChecker("");

                        bool isModificationsVariableSet = false;
                        bool successful = false;

                        try
                        {

                            // An existing status blocks the run only while its recorded connection
                            // is still alive. A missing or dead connection ID is treated as stale,
                            // and this run claims the status.
                            if (transactionChecker.GetStatus())
                            {
                                if (string.IsNullOrEmpty(transactionChecker.ConnectionId) || !transactionChecker.IsConnectionAlive(transactionChecker.ConnectionId))
                                {
                                    transactionChecker.SetStatus(TransactionEngineType.RollOver);
                                    // The flag records that this run set the status, so the
                                    // finally block erases only a status it owns and never one
                                    // held by another live session.
                                    isModificationsVariableSet = true;
                                }
                                else
                                {
                                    StatusBarTools.DisplayMessage("RollOver_CannotStartAsThereAreAlreadyOpenedTransaction", transactionChecker.GetEngineName(), transactionChecker.ConnectionHostName, transactionChecker.ConnectionId);
                                    // This return passes through the finally below, which releases
                                    // the COM objects but leaves the other session's status in
                                    // place.
                                    return;
                                }
                            }
                            else
                            {
                                transactionChecker.SetStatus(TransactionEngineType.RollOver);
                                isModificationsVariableSet = true;
                            }

                            // Convert.ToInt32 throws on an empty or non-numeric item group. The
                            // outer catch reports that as a roll-over failure.
                            rollOver = new RollOverManager("", FrItmDS.ValueEx, ToItmDS.ValueEx, Convert.ToInt32(ItmGrpDS.ValueEx),
                                customData.FromCostCategory, customData.ToCostCategory, customData.Warehouses, itemPropertiesConditions, customData.IsResourceCostingRollOverEnabled);

                            try
                            {
                                rollOver.DisplayMessages = true;
                                rollOver.LogMessagesToFile = true;
                                // Initialize must run before Execute. The inner finally disposes
                                // the manager whether Execute succeeds or throws.
                                rollOver.Initialize(null);
                                rollOver.Execute(null);
                            }
                            finally
                            {
                                rollOver.Dispose();
                            }
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverSuccess"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                            successful = true;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);

                            // When a run fails after the inventory revaluation document was built,
                            // its XML is logged as well to help diagnose the failure.
                            if(rollOver != null && !string.IsNullOrEmpty(rollOver.InventoryRevaluationXmlDefinition))
                            {
                                ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("CostRollOver_InventoryRevaluationXmlData", rollOver.InventoryRevaluationXmlDefinition), true);
                            }

                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollOver_RollOverFailure");
                        }
                        finally
                        {
                            if(isModificationsVariableSet)
                            {
                                transactionChecker.EraseStatus();
                            }

                            if (pbr != null)
                            {
                                pbr.Stop();
                            }
                            Memory.ReleaseComObject(pbr);
                            Memory.ReleaseComObject(ItmGrpDS);
                            Memory.ReleaseComObject(ToItmDS);
                            Memory.ReleaseComObject(FrItmDS);
                            Memory.ReleaseComObject(udsources);
                            Memory.ReleaseComObject(dsources);
                        }

                        // The message box and the finished flag come after the finally. By then
                        // the transaction status has been erased and the COM wrappers released.
                        if(successful == true)
                        {
                            ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostRollOver_RollOverSuccess"), 1);
                            UpdateRollOverConfiguration();
                        }
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollOver_DataExtractionFailed");
                        return;
                    }
                }
                else if (itemEvent.ItemUID == "PrpsBtn")
                {
                    Form form = itemEvent.CurrentForm;

                    // Opens the item-properties selector and binds its UID to this form.
                    // ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true) then returns the
                    // conditions chosen there when Run is pressed.
                    var itemPropertiesForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                    string newFormUID = itemPropertiesForm.UniqueID;
                    ItemPropertiesDataTransferer.BindForms(FormUID, newFormUID);
                    ProcessForce.UI.Events.Custom.ItemPropertiesSelector.ItemPropertiesFormData.LoadData(itemPropertiesForm, form.TypeEx);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_CostRollOver are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
			bool result = itemEvent.FormTypeEx == "DORBEFEN_CostRollOver";

			return result;
        }

        /// <summary>
        /// Writes the run parameters into the configuration row with Code '1', stamps the start
        /// time as local yyyy-MM-dd HH:mm:ss and resets U_ROFinished to 'N'.
        /// </summary>
        void SaveRollOverConfiguration(string itemCodeFrom, string itemCodeTo, string itemGroup, string itemProperties, string warehouses, string sourceCostCategory, string targetCostCategory)
        {
            // The prefix marks each string literal as a national (Unicode) literal: upper case on
            // HANA, lower case otherwise.
            string digitCommandPrefix = ConnectionHolder.DbType == DatabaseType.HANA ? "N" : "n";
            // The warehouses argument goes in without escaping, because GetWarehousesSqlStatement
            // already doubled its quotes. For example, N''01'', N''02'' is stored as N'01', N'02'.
            // A null value is formatted as empty text, so the column receives N''.
            string update = string.Format(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_ROItemFrom"" = {8}'{0}', ""U_ROItemTo"" = {8}'{1}', ""U_ROItemGroup"" = {8}'{2}', ""U_ROItemProperties"" = {8}'{3}', ""U_ROWarehouses"" = {8}'{4}', ""U_ROSourceCostCtg"" = {8}'{5}', ""U_ROTargetCostCtg"" = {8}'{6}', ""U_ROStartDateTime"" = {8}'{7}', ""U_ROFinished"" = {8}'N' WHERE ""Code"" = {8}'1'",
                EscapeSqlValue(itemCodeFrom), EscapeSqlValue(itemCodeTo), EscapeSqlValue(itemGroup), itemProperties.Replace("'", "''"), warehouses, EscapeSqlValue(sourceCostCategory), EscapeSqlValue(targetCostCategory), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), digitCommandPrefix);
            SAPbobsCOM.Recordset rs = ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
            try
            {
                rs.DoQuery(update);
            }
			finally
			{
				Memory.ReleaseComObject(rs);
			}
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal, for example
        /// O'Brien becomes O''Brien; null is returned unchanged.
        /// </summary>
        static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Sets U_ROFinished to 'Y'. Unlike the save, this statement has no WHERE clause, so it
        /// updates every row of the configuration table.
        /// </summary>
        void UpdateRollOverConfiguration()
        {
            string digitCommandPrefix = ConnectionHolder.DbType == DatabaseType.HANA ? "N" : "n";
            string update = string.Format(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_ROFinished"" = {0}'Y'",
                digitCommandPrefix);
            SAPbobsCOM.Recordset rs = ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
            try
            {
                rs.DoQuery(update);
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Builds the warehouse list as SQL text meant to be stored inside another string literal,
        /// so each quote is already doubled. When item cost is not managed by warehouse, it returns
        /// n''ALL'' or N''ALL''.
        /// </summary>
        string GetWarehousesSqlStatement(List<string> warehouses, string token)
        {
            string digitCommandPrefix = ConnectionHolder.DbType == DatabaseType.HANA ? "N" : "n";
            if (API.Documents.Costing.CostingTools.CheckItemCostManagedByWarehouses(token) == false)
                return string.Format("{0}''ALL''", digitCommandPrefix);

            string whStatement = "";
            bool first = true;

            foreach (string warehouse in warehouses)
            {
                // Null or empty warehouse codes are skipped. If all are empty, the result is an
                // empty string.
                if (string.IsNullOrEmpty(warehouse) == false)
                {
                    // A quote in a code becomes four quotes. After the outer literal is parsed,
                    // two remain, which is the escaped form inside the stored SQL fragment.
                    string escapedWarehouse = warehouse.Replace("'", "''''");
                    if (first)
                    {
                        whStatement += string.Format("{0}''{1}''", digitCommandPrefix, escapedWarehouse);
                        first = false;
                    }
                    else
                    {
                        whStatement += string.Format(", {0}''{1}''", digitCommandPrefix, escapedWarehouse);
                    }
                }
            }

            return whStatement;
        }

        public void InitializeFormResizeInfo()
        {
			formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Costing/CostRollOver/DORBEFEN_CostRollOverForm.xml");
		}

        /// <summary>
        /// Builds the same quoted, comma-separated warehouse list. The difference is that it reads
        /// ItemCostingRestorationManager.IsItemCostManagedByWarehouses, and it picks the upper-case
        /// prefix on MSSQL.
        /// </summary>
        private string GetWarehousesSqlStatement(List<string> warehouses)
        {
            string nvarQuoteSign = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "N" : "n";

            if (ItemCostingRestorationManager.IsItemCostManagedByWarehouses==false)
            {
                return string.Format("{0}''ALL''",nvarQuoteSign);
            }

            bool isFirst = true;
            StringBuilder warehousesBuilder = new StringBuilder();
            foreach (string warehouse in warehouses)
            {
                if (!string.IsNullOrEmpty(warehouse))
                {
                    if (isFirst)
                    {
                        // Escaping twice turns each quote into four, matching the other overload.
                        // For example, A'B becomes N''A''''B''.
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
