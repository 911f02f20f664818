/*
 * Handles the cost roll-up form's events and runs the roll-up. Link presses open the default bill
 * of materials for the From or To item, and matrix checkbox clicks toggle one row or every row in
 * the Warehouses and CostCtg data tables. The Run button turns the form's checkboxes, item range,
 * group, property filter and ticked codes into RollUpParameters, then runs a RollUpManager with an
 * exporter and reports the counts and errors. Choose-from-list, matrix-link and resize events fill
 * item codes, open cost category master data and re-lay out the form through the resize fields set
 * in the constructor. Private helpers turn code lists into chunked SQL literal lists and collect
 * allowed items and their semi-finished goods level by level.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Text;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.API.Logging;
using CylaLia.ProcessForce.API.Costing.New;
using CylaLia.ProcessForce.API.Queries;
using System.Data.Common;
using CylaLia.Core.UI.Tools;
using CylaLia.Core;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollUp
{
    [EnableEvent("DORBEFEN_CostRollUp")]
    partial class CostRollUpEventHandler : ApplicationItemEvent
    {

        #region EventConfig
        /// <summary>
        /// Builds the resize information from the form's XML definition and creates the
        /// restore/adjust helper; OnFormResizeAfter uses both fields.
        /// </summary>
        public CostRollUpEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        #endregion
        /// <summary>
        /// Runs before the default handling of a press; it handles only the FromLnk and ToLnk link
        /// items and does nothing for other items.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                #region Hyperlinks
                if (itemEvent.ItemUID == "FromLnk")
                {
                    try
                    {
                        // The item code comes from the FrItm user data source, which
                        // OnChooseFromListAfter fills from CFL_FromItemCode.
                        string itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx;
                        string defaultBom = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode);
                        string revision = MaintainableItemTools.GetDefaultRevision("", itemCode);
                        // When the item has no BOM with a default revision, the handler returns
                        // without opening a form and leaves the bubble flag untouched, so the
                        // press goes on to its normal handling.
                        if (string.IsNullOrEmpty(defaultBom))
                            return;
                        ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                        // Once the BOM form has been opened, the bubble flag is cleared for this
                        // press.
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        // Errors are registered through the exception handler and not rethrown, so
                        // a failed lookup does not break the event chain.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                if (itemEvent.ItemUID == "ToLnk")
                {
                    try
                    {
                        // Same flow as FromLnk, but reads the ToItm user data source, which
                        // CFL_ToItemCode fills.
                        string itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx;
                        string defaultBom = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode);
                        string revision = MaintainableItemTools.GetDefaultRevision("", itemCode);
                        if (string.IsNullOrEmpty(defaultBom))
                            return;
                        ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                #endregion
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                #region Matrix - Check Warehouse
                // Checkbox handling for the warehouse matrix, which is driven by the Warehouses
                // data table.
                if (itemEvent.ItemUID == "WhsMtx" && itemEvent.ColUID == "Choose")
                {
                    Form aForm = itemEvent.CurrentForm;
                    DataTable warehouses = aForm.DataSources.DataTables.Item("Warehouses");
                    // Row 0 is the column header. When GetCheckingStatus returns true for the
                    // Choose column, every row is set to "N", otherwise every row is set to "Y".
                    // The matrix is then reloaded so the display matches the table.
                    if (itemEvent.Row == 0)
                    {
                        if (CostRollUpTools.GetCheckingStatus(warehouses, "Choose"))
                        {
                            for (int i = 0; i < warehouses.Rows.Count; i++)
                            { warehouses.SetValue("Choose", i, "N"); }
                        }
                        else
                        { for (int i = 0; i < warehouses.Rows.Count; i++) { warehouses.SetValue("Choose", i, "Y"); } }
                        (aForm.Items.Item("WhsMtx").Specific as Matrix).LoadFromDataSourceEx(false);
                    }
                    else
                    {
                        // Matrix rows are numbered from 1 and table rows from 0, so Row - 1 is the
                        // table index; a click on row 3 toggles table row 2. Rows past the table's
                        // end are ignored. This branch flips only the table value and does not
                        // reload the matrix.
                        if (itemEvent.Row > warehouses.Rows.Count)
                            return;
                        if (warehouses.GetValue("Choose", itemEvent.Row - 1) == "Y")
                        {
                            warehouses.SetValue("Choose", itemEvent.Row - 1, "N");
                        }
                        else
                        {
                            warehouses.SetValue("Choose", itemEvent.Row - 1, "Y");
                        }
                    }
                }

                #endregion
                #region Matrix - Check CostCategory 
                // Same header and row toggle logic as the warehouse matrix, applied to the CostCtg
                // data table behind CostMtx.
                if (itemEvent.ItemUID == "CostMtx")
                {
                    if (itemEvent.ColUID == "Choose")
                    {
                        Form aForm = itemEvent.CurrentForm;
                        DataTable costCtg = aForm.DataSources.DataTables.Item("CostCtg");
                        if (itemEvent.Row == 0)
                        {
                            if (CostRollUpTools.GetCheckingStatus(costCtg, "Choose"))
                            {
                                for (int i = 0; i < costCtg.Rows.Count; i++)
                                { costCtg.SetValue("Choose", i, "N"); }
                            }
                            else
                            { for (int i = 0; i < costCtg.Rows.Count; i++) { costCtg.SetValue("Choose", i, "Y"); } }
                            (aForm.Items.Item("CostMtx").Specific as Matrix).LoadFromDataSourceEx(false);
                        }
                        else
                        {
                            if (itemEvent.Row > costCtg.Rows.Count)
                                return;
                            if (costCtg.GetValue("Choose", itemEvent.Row - 1) == "Y")
                            {
                                costCtg.SetValue("Choose", itemEvent.Row - 1, "N");
                            }
                            else
                            {
                                costCtg.SetValue("Choose", itemEvent.Row - 1, "Y");
                            }
                        }

                    }
                }
                #endregion
                // Pressing item "2" closes the form.
                if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }
                #region Run
                // Starts a roll-up from the current form state and shows a summary message box
                // when it finishes.
                if (itemEvent.ItemUID == "RunNewBtn")
                {
                    // The roll-up runs only when the data layer reports Enabled; in any other
                    // state a translated error goes to the status bar and nothing is run.
                    if (DataLayer.GetLayerState("") != DataLayerState.Enabled)
                    {
                        ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_DataLayerDisabled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    DataSource sboDataSources = itemEvent.CurrentForm.DataSources;
                    UserDataSources sboUserDS = sboDataSources.UserDataSources;
                    DataTables sboDataTables = sboDataSources.DataTables;
                    DataTable costCtg = sboDataTables.Item("CostCtg");
                    DataTable Warehouses = sboDataTables.Item("Warehouses");
                    try
                    {
                        // Each checkbox maps to true only for the exact value "Y"; any other
                        // value, including empty, gives false.
                        bool overstr = sboUserDS.Item("OverStr").ValueEx == "Y" ? true : false;
                        bool useBtSize = sboUserDS.Item("UseBtSize").ValueEx == "Y" ? true : false;
                        bool calCprCost = sboUserDS.Item("CalCprCost").ValueEx == "Y" ? true : false;
                        bool calScrCost = sboUserDS.Item("CalScrCost").ValueEx == "Y" ? true : false;
                        // The property filter SQL is looked up under this form's UID, which is the
                        // key PrpsBtn uses to bind this form to the properties selector form.
                        string sqlProperties = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);
                        string itmGrpCd = sboUserDS.Item("ItmGrpCd").ValueEx;
                        string frItem = sboUserDS.Item("FrItm").ValueEx;
                        string toItem = sboUserDS.Item("ToItm").ValueEx;
                        #region DataCollecting
                        List<string> costCategories = new List<string>();
                        List<string> warehouses = new List<string>();
                        // A code is collected only when its row is ticked "Y" and its Code is not
                        // empty. If nothing is ticked, the list is empty and is still passed to
                        // the parameters.
                        for (int i = 0; i < costCtg.Rows.Count; i++)
                        {
                            bool chosen = costCtg.GetValue("Choose", i) == "Y";
                            string code = costCtg.GetValue("Code", i);
                            if (chosen && !string.IsNullOrEmpty(code))
                            { costCategories.Add(code); }
                        }
                        for (int i = 0; i < Warehouses.Rows.Count; i++)
                        {
                            bool chosen = Warehouses.GetValue("Choose", i) == "Y";
                            string code = Warehouses.GetValue("Code", i);
                            if (chosen && !string.IsNullOrEmpty(code))
                            { warehouses.Add(code); }
                        }
                        #endregion
                        // The parameter object gathers every filter read above. The warehouse and
                        // cost category lists come from the matrices, and the item range and group
                        // come from user data sources.
                        RollUpManager rollUpManager = new RollUpManager("");
                        RollUpParameters rollupParameters = new RollUpParameters()
                        {
                            CostCategories = costCategories,
                            Warehouses = warehouses,
                            OverStructure = overstr,
                            ItemCodeFrom = frItem,
                            ItemCodeTo = toItem,
                            UseCoproductOwnCost = calCprCost,
                            UseScrapOwnCost = calScrCost,
                            UseFGBatchSize = useBtSize,
                            ItmGrpID = itmGrpCd,
                            SqlProperties = sqlProperties
                        };
                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_RollUpStarted");

                        // Parameters are configured and the CostingDataExporter type is registered
                        // before Run; Run returns the result whose Errors are listed in the
                        // message.
                        rollUpManager.Configure(rollupParameters);
                        rollUpManager.WithExport<CylaLia.ProcessForce.API.Costing.New.Export.CostingDataExporter>();
                        var result = rollUpManager.Run();
                        // itemCosting is a deferred LINQ query over the items that have to be
                        // calculated, so each Count() below walks it again.
                        var itemCosting = rollUpManager.GetAllCosingData().Where(p => p.HasToBeCalculated);


                        var hasBeenCalculated = itemCosting.Where(p => p.IsCalcuated);
                        var numberOfCalculatedItems = hasBeenCalculated.Count();

                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_RollUpFinished");
                        StringBuilder message = new StringBuilder();
                        message.AppendLine(Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_RollUpFinished"));
                        // Example: with 10 items to calculate and 7 calculated, the lines read
                        // "... 7/10" for successes and "... 3/10" for items not rolled.
                        message.AppendLine(Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_SuccessItems") + string.Format(" {0}/{1}", numberOfCalculatedItems, itemCosting.Count()));
                        message.AppendLine(Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_NoRolledItems") + string.Format(" {0}/{1}", itemCosting.Count() - numberOfCalculatedItems, itemCosting.Count()));

                        // Each error message from the run result is added on its own line after
                        // the counts.
                        if (result.Errors != null && result.Errors.Any())
                        {
                            foreach (var item in result.Errors)
                            {
                                message.AppendLine(item.Message);
                            }
                        }

                        ConnectionHolder.Application.MessageBox(message.ToString());
                    }
                    catch (Exception)
                    {
                        // On failure, an error message is shown on the status bar and the
                        // exception is rethrown to the caller.
                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_RollUpError");

                        throw;
                    }
                    finally
                    {
                        // Releases the COM wrappers fetched at the start of this block, whether
                        // the run succeeded or failed.
                        Memory.ReleaseComObject(Warehouses, costCtg, sboDataTables, sboUserDS, sboDataSources);
                    }
                }
                #endregion
                #region Properties Selector
                // Opens the item properties selector form, binds it to this form for the property
                // filter used by Run, and loads its data for this form's type.
                if (itemEvent.ItemUID == "PrpsBtn")
                {
                    Form orginForm = itemEvent.CurrentForm;
                    Form ipsForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm(null);
                    string ipsFormUID = ipsForm.UniqueID;
                    ItemPropertiesDataTransferer.BindForms(FormUID, ipsFormUID);
                    ItemPropertiesFormData.LoadData(ipsForm, orginForm.TypeEx);
                }
                #endregion
                #region OverStructure
                // Any change to the over-structure checkbox resets UseBtSize, CalCprCost and
                // CalScrCost to "N". Their checkboxes are enabled only while OverStr is "Y" and
                // disabled otherwise, so these options can only be ticked after over-structure is
                // switched on.
                if (itemEvent.ItemUID == "OverStrCbx")
                {
                    Form UDOForm = itemEvent.CurrentForm;
                    var overStr = UDOForm.DataSources.UserDataSources.Item("OverStr").ValueEx == "Y" ? true : false;
                    if (overStr)
                    {
                        UDOForm.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                        UDOForm.Items.Item("UseBatSCbx").Enabled = true;
                        UDOForm.DataSources.UserDataSources.Item("CalCprCost").ValueEx = "N";
                        UDOForm.Items.Item("CprCostCbx").Enabled = true;
                        UDOForm.DataSources.UserDataSources.Item("CalScrCost").ValueEx = "N";
                        UDOForm.Items.Item("ScrCostCbx").Enabled = true;
                    }
                    else if (!overStr)
                    {
                        UDOForm.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                        UDOForm.Items.Item("UseBatSCbx").Enabled = false;
                        UDOForm.DataSources.UserDataSources.Item("CalCprCost").ValueEx = "N";
                        UDOForm.Items.Item("CprCostCbx").Enabled = false;
                        UDOForm.DataSources.UserDataSources.Item("CalScrCost").ValueEx = "N";
                        UDOForm.Items.Item("ScrCostCbx").Enabled = false;
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Copies the picked item code into the From or To user data source, depending on which
        /// choose-from-list fired.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    ChooseFromListEvent myCFLEvento = (ChooseFromListEvent)itemEvent.CFL_Event;
                    // Only the ItemCode of the first selected row is used; when nothing is
                    // selected, the data sources are left unchanged.
                    if (myCFLEvento.SelectedObjects != null && myCFLEvento.SelectedObjects.Rows.Count > 0)
                    {
                        if (myCFLEvento.ChooseFromListUID == "CFL_FromItemCode")
                        {
                            UserDataSource FromItemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm");
                            FromItemCode.ValueEx = myCFLEvento.SelectedObjects.GetValue("ItemCode", 0);
                        }
                        else if (myCFLEvento.ChooseFromListUID == "CFL_ToItemCode")
                        {
                            UserDataSource ToitemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm");
                            ToitemCode.ValueEx = myCFLEvento.SelectedObjects.GetValue("ItemCode", 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are registered and swallowed so a bad selection does not break the
                    // form.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A link press in the Code column of the cost category matrix opens the cost
                // category master data for that row's TableCode.
                if (itemEvent.ItemUID == "CostMtx" && itemEvent.ColUID == "Code")
                {
                    try
                    {
                        DataTable CostCtg = itemEvent.CurrentForm.DataSources.DataTables.Item("CostCtg");
                        // Row - 1 converts the matrix row number to the data table index, as in
                        // the checkbox handling.
                        string _table = CostCtg.GetValue("TableCode", itemEvent.Row - 1);
                        if (!String.IsNullOrEmpty(_table))
                            ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", _table);
                        // The bubble flag is cleared even when TableCode is empty and no form is
                        // opened.
                        SetBubbleEvent(false);
                    }
                    catch (Exception)
                    {
                        // Any failure while resolving the row ends the handler silently without
                        // changing the bubble flag.
                        return;
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The helper can switch off this handling through DisableEventAfterResize. When it
                // is off, the helper handles the resize first, and the layout is recalculated only
                // for a visible form.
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
        /// <summary>
        /// Limits this handler to forms whose type is DORBEFEN_CostRollUp.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_CostRollUp" ? true : false;
        #region helpers + Obsolete
        /// <summary>
        /// Splits the item codes into chunks of up to 1000 quoted literals and queries the allowed
        /// items for each chunk. Each row becomes an AllowedItem, and the chunk's non-empty BOM
        /// codes are expanded through ExtractSemiGoods. An empty input returns an empty list
        /// without querying.
        /// </summary>
        private List<AllowedItem> ExtractAllowedItems(List<string> allowedItems)
        {
            List<AllowedItem> returnAllowedItems = new List<AllowedItem>(1); ;
            if (allowedItems.Count <= 0)
                return returnAllowedItems;
            List<string> allSqlStatementPart = GetSqlStatementPart2(allowedItems);
            foreach (var sqlStatementPart in allSqlStatementPart)
            {
                using (CTRecordset allowedItemsRecordset = new CostingBaseQueries().GetRollUpAllowedItems("", sqlStatementPart))
                {
                    int count = allowedItemsRecordset.RecordCount;
                    // A chunk that returns no rows adds nothing and does not start a semi-goods
                    // lookup.
                    if (allowedItemsRecordset.RecordCount == 0)
                        continue;
                    List<string> allowedBomCodes = new List<string>(1);
                    for (int i = 0; i < count; i++)
                    {
                        dynamic itemCode = allowedItemsRecordset.Fields.Item("ItemCode").Value;
                        dynamic bomCode = allowedItemsRecordset.Fields.Item("BomCode").Value;
                        returnAllowedItems.Add(new AllowedItem() { ItemCode = itemCode, BillOfMaterialsCode = bomCode });
                        if (!String.IsNullOrEmpty(bomCode))
                            allowedBomCodes.Add(bomCode);
                        allowedItemsRecordset.MoveNext();
                        // On rows 0, 200, 400 and so on, when the connection type is DI, pending
                        // timer window messages are removed during the loop.
                        if (i % 200 == 0 && ConnectionHolder.ConType == ConnectionType.DI)
                            ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER);
                    }
                    if (allowedBomCodes.Count > 0)
                    {
                        returnAllowedItems.AddRange(ExtractSemiGoods(allowedBomCodes));
                    }
                }
            }
            return returnAllowedItems;
        }
        /// <summary>
        /// Same result shape as ExtractAllowedItems, but the query uses the given temporary table
        /// name and connection in place of literal lists. The allowedItems list is only checked for
        /// being empty.
        /// </summary>
        private List<AllowedItem> ExtractAllowedItemsQuick(List<string> allowedItems, DbConnection conn, string tempTableName)
        {
            List<AllowedItem> returnAllowedItems = new List<AllowedItem>(1); ;
            if (allowedItems.Count <= 0)
                return returnAllowedItems;
            using (CTRecordset allowedItemsRecordset = Query.CostingQueries.GetRollUpAllowedItems2("", tempTableName, conn))
            {
                int count = allowedItemsRecordset.RecordCount;
                List<string> allowedBomCodes = new List<string>(1);
                for (int i = 0; i < count; i++)
                {
                    dynamic itemCode = allowedItemsRecordset.Fields.Item("ItemCode").Value;
                    dynamic bomCode = allowedItemsRecordset.Fields.Item("BomCode").Value;
                    returnAllowedItems.Add(new AllowedItem() { ItemCode = itemCode, BillOfMaterialsCode = bomCode });
                    if (!String.IsNullOrEmpty(bomCode))
                        allowedBomCodes.Add(bomCode);
                    allowedItemsRecordset.MoveNext();
                    if (i % 200 == 0 && ConnectionHolder.ConType == ConnectionType.DI)
                        ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER);
                }
                if (allowedBomCodes.Count > 0)
                {
                    returnAllowedItems.AddRange(ExtractSemiGoods(allowedBomCodes));
                }
            }
            return returnAllowedItems;
        }
        /// <summary>
        /// Collects semi-finished goods for the given BOM codes in chunks of up to 1000. Each
        /// level's non-empty BOM codes become the input of a recursive call, so the search goes
        /// down until a query returns no rows or only empty BOM codes. Results from all levels are
        /// returned in one flat list.
        /// </summary>
        private List<AllowedItem> ExtractSemiGoods(List<string> allowedBomCodes)
        {
            List<AllowedItem> returnAllowedItems = new List<AllowedItem>(1);
            if (allowedBomCodes.Count <= 0)
                return returnAllowedItems;
            List<string> allSqlStatementPart = GetSqlStatementPart2(allowedBomCodes);
            foreach (var sqlStatementPart in allSqlStatementPart)
            {
                using (CTRecordset allowedItemsRecordset = new CostingBaseQueries().GetRollUpAllowedSemiGoods("", sqlStatementPart))
                {
                    int count = allowedItemsRecordset.RecordCount;
                    if (allowedItemsRecordset.RecordCount == 0)
                        continue;
                    List<string> semiGoodsBomCodes = new List<string>(1);
                    for (int i = 0; i < count; i++)
                    {
                        dynamic itemCode = allowedItemsRecordset.Fields.Item("ItemCode").Value;
                        dynamic bomCode = allowedItemsRecordset.Fields.Item("BomCode").Value;
                        returnAllowedItems.Add(new AllowedItem() { ItemCode = itemCode, BillOfMaterialsCode = bomCode });
                        if (!String.IsNullOrEmpty(bomCode))
                            semiGoodsBomCodes.Add(bomCode);
                        allowedItemsRecordset.MoveNext();
                        // Same timer message removal as the item loops, done on rows 0, 50, 100
                        // and so on.
                        if (i % 50 == 0 && ConnectionHolder.ConType == ConnectionType.DI)
                            ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER);
                    }
                    if (semiGoodsBomCodes.Count > 0)
                    {
                        returnAllowedItems.AddRange(ExtractSemiGoods(semiGoodsBomCodes));
                    }
                }
            }
            return returnAllowedItems;
        }
        /// <summary>
        /// Joins the values into a single comma-separated list of SQL string literals. Embedded
        /// single quotes are doubled, and the prefix is "N" on MSSQL and "n" on other databases.
        /// Example on MSSQL: A and B'C give N'A', N'B''C'. An empty list gives an empty string.
        /// </summary>
        private string GetSqlStatementPart(List<String> values)
        {
            if (values.Count <= 0)
                return "";
            string nString = ConnectionHolder.DbType == DatabaseType.MSSQL ? "N" : "n";
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (string value in values)
            {
                if (first)
                {
                    sb.Append(string.Format("{0}'{1}'", nString, value.Replace("'", "''")));
                    first = false;
                }
                else
                    sb.Append(string.Format(", {0}'{1}'", nString, value.Replace("'", "''")));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Same literal format as GetSqlStatementPart, split into strings of at most 1000 literals
        /// each. The first value of every chunk gets no leading comma, and a chunk is flushed when
        /// the counter reaches a multiple of 1000 or the last value. Example: 2500 values give
        /// three strings holding 1000, 1000 and 500 literals. An empty input gives a list holding
        /// one empty string.
        /// </summary>
        private List<string> GetSqlStatementPart2(List<String> values)
        {
            List<string> retval = new List<string>(1);
            if (values.Count <= 0)
            {
                retval.Add("");
                return retval;
            }
            string nString = ConnectionHolder.DbType == DatabaseType.MSSQL ? "N" : "n";
            StringBuilder sb = new StringBuilder();
            const int delta = 1000;
            int i = 0;
            int count = values.Count;
            foreach (string value in values)
            {
                if (i % delta == 0 /*returned string has to have N before ' with mssql */)
                {
                    sb.Append(string.Format("{0}'{1}'", nString, value.Replace("'", "''")));
                }
                else
                    sb.Append(string.Format(", {0}'{1}'", nString, value.Replace("'", "''")));
                i++;
                if (i % delta == 0 || i == count)
                {
                    retval.Add(sb.ToString());
                    sb = new StringBuilder();
                }
            }
            return retval;
        }
        #endregion
        public void InitializeFormResizeInfo()
        {
            // The form definition path is built from the process's current directory, so it
            // resolves against wherever the add-on was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Costing/CostRollUp/DORBEFEN_CostRollUpForm.xml");
        }
    }
}
