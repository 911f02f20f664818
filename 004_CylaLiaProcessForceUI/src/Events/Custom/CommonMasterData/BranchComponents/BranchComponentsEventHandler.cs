/*
 * Handles item events of the DORBEFEN_BranchComp form, whose matrix rows each hold a branch with a
 * default component and a default final component item. Before a choose-from-list opens, the
 * handler narrows the item list to the branch's default warehouse and to item flags that suit the
 * column; after a pick, it checks the item again against OITM and writes it into the Data table.
 * The Before step stores the branch warehouse and the continuous-inventory flag in fields that the
 * After validation reads, so both steps must run in that order for the same row. Pressing item "1"
 * in update mode writes every row to OBPL and creates missing production trees. Closing the form
 * asks for confirmation when branches are enabled and some active branch lacks a component.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.BranchComponents
{
    [EnableEvent("DORBEFEN_BranchComp")]
    partial class BranchComponentsEventHandler : ApplicationItemEvent
    {
        public BranchComponentsEventHandler()
        {
            
            // An empty warehouse code makes both validators skip the warehouse comparison until
            // OnChooseFromListBefore has stored a branch warehouse.
            CurrentBranchWarehouseCode = "";
        }

        /// <summary>
        /// Builds a fresh Conditions set every time the list opens, so filters from an earlier row
        /// or column never carry over. It cancels the event with a warning when the row has no
        /// branch id or the branch has no default warehouse.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {    
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListCollection allObjectsCFL = form.ChooseFromLists;
            SAPbouiCOM.ChooseFromListEvent cflEvent = null;
            cflEvent = itemEvent.CFL_Event;
            
            try
            {                                       
                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.DataTables dsTables = ds.DataTables;
                SAPbouiCOM.DataTable dtData = dsTables.Item("Data");
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item itemMtx = items.Item("DataMtx");
                SAPbouiCOM.Matrix mtx = itemMtx.Specific as SAPbouiCOM.Matrix;
                try
                {
                    // Flushes matrix edits into the Data table first, so the branch id read below
                    // matches what is shown on screen.
                    mtx.FlushToDataSource();

                    // Matrix rows are counted from 1 and data table rows from 0, so matrix row 3
                    // reads data table row 2.
                    var branchId = dtData.GetValue("BranchId", itemEvent.Row - 1).ToString();

                    if (string.IsNullOrEmpty(branchId))
                    {
                        // Cancelling the Before event stops the choose-from-list from opening at
                        // all.
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Branches_NoIDForThisBranchWasFind"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        return;
                    }

                    var defaultBranchWarehouse = GetBranchDefaultWarehouseCode(branchId);

                    if (string.IsNullOrEmpty(defaultBranchWarehouse))
                    {
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Branches_ThisBranchDoesNotHaveDefaultWarehouseDefined"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        return;
                    }

                    // Creates an empty Conditions collection as a COM object from a fixed CLSID
                    // and casts it to the UI API type.
                    Type convertType = Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B"));

                    var conditions = (SAPbouiCOM.Conditions)Activator.CreateInstance(convertType);

                    // Each condition opens and closes its own bracket, so it forms a single
                    // parenthesised term joined to the next one by its Relationship.
                    Condition conditionItemCode = conditions.Add();
                    conditionItemCode.BracketOpenNum = 1;
                    conditionItemCode.Alias = "DfltWH";
                    conditionItemCode.Operation = BoConditionOperation.co_EQUAL;
                    conditionItemCode.CondVal = defaultBranchWarehouse;
                    conditionItemCode.BracketCloseNum = 1;
                    conditionItemCode.Relationship = BoConditionRelationship.cr_AND;

                    // Stored for OnChooseFromListAfter, whose validators compare the picked item's
                    // DfltWH against this value.
                    CurrentBranchWarehouseCode = defaultBranchWarehouse;
                    

                    // The company-level ContInvnt result is compared with "Y" and kept in a field,
                    // because the validators repeat the same evaluation-system check later.
                    IsContinuousInventory =  QueryManager.ExecuteSimpleQuery<string>("", "OADM", "ContInvnt") == "Y";
                    

                    // With continuous inventory, only items whose EvalSystem is "S" are listed,
                    // and ValidateDefaultComponent and ValidateDefaultFinalComponent enforce the
                    // same rule after the pick.
                    if (IsContinuousInventory)
                    {
                        Condition conditionType = conditions.Add();
                        conditionType.BracketOpenNum = 1;
                        conditionType.Alias = "EvalSystem";
                        conditionType.Operation = BoConditionOperation.co_EQUAL;
                        conditionType.CondVal = "S";
                        conditionType.BracketCloseNum = 1;
                        conditionType.Relationship = BoConditionRelationship.cr_AND;
                    }

                    // Only the two known list UIDs add item-flag filters; any other list keeps
                    // just the warehouse and evaluation-system conditions.
                    if (cflEvent.ChooseFromListUID == "CFL_Component")
                    {
                        
                        var itemFiltrs = new List<string>();
                        itemFiltrs.Add("InvntItem");
                        itemFiltrs.Add("SellItem");
                        itemFiltrs.Add("PrchseItem");
                        itemFiltrs.Add("AssetItem");

                        foreach (var filter in itemFiltrs)
                        {                        
                            Condition conditionInvtnItem = conditions.Add();
                            conditionInvtnItem.BracketOpenNum = 1;
                            conditionInvtnItem.Alias = filter;
                            conditionInvtnItem.Operation = BoConditionOperation.co_EQUAL;
                            conditionInvtnItem.CondVal = "N";
                            conditionInvtnItem.BracketCloseNum = 1;
                            // The flag conditions are chained with AND, and the last one closes the
                            // chain with cr_NONE. ValidateDefaultComponent checks the chosen item
                            // again afterwards and rejects it if any of these flags is "Y".
                            conditionInvtnItem.Relationship = filter == "AssetItem" ? BoConditionRelationship.cr_NONE : BoConditionRelationship.cr_AND;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_FinalComponent")
                    {
                        // The final component must be an inventory item (InvntItem "Y"), while
                        // every other flag here must be "N"; Phantom is last and closes the chain
                        // with cr_NONE.
                        var itemFiltrs = new List<string>();
                        itemFiltrs.Add("InvntItem");
                        itemFiltrs.Add("SellItem");
                        itemFiltrs.Add("PrchseItem");
                        itemFiltrs.Add("AssetItem");
                        itemFiltrs.Add("ManBtchNum");
                        itemFiltrs.Add("ManSerNum");
                        itemFiltrs.Add("Phantom");

                        foreach (var filter in itemFiltrs)
                        {
                            Condition conditionInvtnItem = conditions.Add();
                            conditionInvtnItem.BracketOpenNum = 1;
                            conditionInvtnItem.Alias = filter;
                            conditionInvtnItem.Operation = BoConditionOperation.co_EQUAL;
                            conditionInvtnItem.CondVal = filter == "InvntItem" ? "Y" : "N";
                            conditionInvtnItem.BracketCloseNum = 1;
                            conditionInvtnItem.Relationship = filter == "Phantom" ? BoConditionRelationship.cr_NONE : BoConditionRelationship.cr_AND;
                        }
                    }

                    // The conditions go onto the list named in the event, so the same method
                    // serves both columns.
                    SAPbouiCOM.ChooseFromList cfl = allObjectsCFL.Item(cflEvent.ChooseFromListUID);
                    try
                    {
                        // The try/finally hands the list object to Memory.ReleaseComObject even if
                        // SetConditions throws.
                        cfl.SetConditions(conditions);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cfl);
                    }
                }
                finally
                {
                    // These COM objects were obtained in the outer try, so they are released here
                    // whether the method returns early or throws.
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(itemMtx);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(dtData);
                    Memory.ReleaseComObject(dsTables);
                    Memory.ReleaseComObject(ds);
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(allObjectsCFL);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the item's row from OITM and accepts it as a default component only when it
        /// exists, matches the stored branch warehouse, meets the continuous-inventory rule and has
        /// all four flags other than "Y". For example, with branch warehouse "01" an item whose
        /// DfltWH is "02" fails.
        /// </summary>
        private bool ValidateDefaultComponent(string itemCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "OITM";
            queryManager.SetSimpleResultFields("DfltWH", "EvalSystem", "InvntItem", "SellItem", "PrchseItem", "AssetItem");
            queryManager.SetSimpleWhereFields("ItemCode");

            using (var recordset = queryManager.ExecuteSimpleParameters("", itemCode))
            {
                // An unknown item code yields no record and is rejected.
                if (recordset.RecordCount == 0)
                    return false;
                string defaultWarehouse = recordset.Fields.Item("DfltWH").Value;
                string evalSystem = recordset.Fields.Item("EvalSystem").Value;
                string inventoryItem = recordset.Fields.Item("InvntItem").Value;
                string salesItem = recordset.Fields.Item("SellItem").Value;
                string purchaseItem = recordset.Fields.Item("PrchseItem").Value;
                string fixedAssetItem = recordset.Fields.Item("AssetItem").Value;


                // The warehouse check applies only after a Before event has stored a non-empty
                // branch warehouse.
                if (!string.IsNullOrEmpty(CurrentBranchWarehouseCode) && defaultWarehouse != CurrentBranchWarehouseCode)
                {
                    return false;
                }

                if (IsContinuousInventory && evalSystem != "S")
                    return false;

                if (inventoryItem == "Y" || salesItem == "Y" || purchaseItem == "Y" || fixedAssetItem == "Y")
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Same lookup as ValidateDefaultComponent with three more fields. Here the item must be an
        /// inventory item, and none of sales, purchase, fixed asset, batch, serial or Phantom may
        /// be "Y".
        /// </summary>
        private bool ValidateDefaultFinalComponent(string itemCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "OITM";
            queryManager.SetSimpleResultFields("DfltWH", "EvalSystem", "InvntItem", "SellItem", "PrchseItem", "AssetItem", "ManBtchNum", "ManSerNum", "Phantom");
            queryManager.SetSimpleWhereFields("ItemCode");

            using (var recordset = queryManager.ExecuteSimpleParameters("", itemCode))
            {
                if (recordset.RecordCount == 0)
                    return false;
                string defaultWarehouse = recordset.Fields.Item("DfltWH").Value;
                string evalSystem = recordset.Fields.Item("EvalSystem").Value;
                string inventoryItem = recordset.Fields.Item("InvntItem").Value;
                string salesItem = recordset.Fields.Item("SellItem").Value;
                string purchaseItem = recordset.Fields.Item("PrchseItem").Value;
                string fixedAssetItem = recordset.Fields.Item("AssetItem").Value;
                string managedByBatches = recordset.Fields.Item("ManBtchNum").Value;
                string manageBySerialnNumbers = recordset.Fields.Item("ManSerNum").Value;
                string billOfMaterials = recordset.Fields.Item("Phantom").Value;


                if (!string.IsNullOrEmpty(CurrentBranchWarehouseCode) && defaultWarehouse != CurrentBranchWarehouseCode)
                {
                    return false;
                }

                if (IsContinuousInventory && evalSystem != "S")
                    return false;

                // Only an explicit "N" is rejected, so any other InvntItem value passes this step.
                if (inventoryItem == "N")
                    return false;

                if (salesItem == "Y" || purchaseItem == "Y" || fixedAssetItem == "Y" || managedByBatches == "Y" || manageBySerialnNumbers == "Y" || billOfMaterials == "Y")
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the branch's DflWhs from OBPL, or an empty string when no branch has that BPLId;
        /// the caller treats an empty result as "no default warehouse" and cancels.
        /// </summary>
        private string GetBranchDefaultWarehouseCode(string branchId)
        {
            var query = new QueryManager();
            query.SimpleTableName = "OBPL";
            query.SetSimpleResultFields("DflWhs");
            query.SetSimpleWhereFields("BPLId");
            using (var recordset = query.ExecuteSimpleParameters("", branchId))
            {
                if (recordset.RecordCount == 0)
                    return "";

                return recordset.Fields.Item("DflWhs").Value.ToString();
            }
        }
        /// <summary>
        /// Takes the first selected item, validates it against the column's rules and writes it
        /// into the Component or FComponent column of the edited row. The form is frozen during the
        /// update and unfrozen in finally, so an early return cannot leave it frozen.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {        
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var dataTable = cflEvent.SelectedObjects;

            try
            {
                if (dataTable != null)
                {
                    var rows = dataTable.Rows;
                    try
                    {
                        // With no selected rows, nothing is read or changed.
                        if (rows.Count > 0)
                        {
                            var ds = form.DataSources;
                            var dsTables = ds.DataTables;
                            var dtData = dsTables.Item("Data");
                            var items = form.Items;
                            var itemMtx = items.Item("DataMtx");
                            var mtx = itemMtx.Specific as Matrix;

                            try
                            {
                                form.Freeze(true);
                                mtx.FlushToDataSource();

                                var currentRow = itemEvent.Row - 1;

                                if (cflEvent.ChooseFromListUID == "CFL_Component")
                                {
                                    // Only row 0 of the selection is used, so when several items
                                    // are selected, the rest are ignored.
                                    var itemCode = dataTable.GetValue("ItemCode", 0).ToString();

                                    if (!ValidateDefaultComponent(itemCode))
                                    {
                                        // On failure the row keeps its previous value and the
                                        // matrix is not reloaded.
                                        StatusBarTools.DisplayMessage(typeof(StatusBarTools), "DORBEFEN_BranchComponents_ThisItemDoesNotMatchTheDefaultComponentRequirements", itemCode);
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                    dtData.SetValue("Component", currentRow, itemCode);
                                    // Switching from OK to update mode is what lets
                                    // OnItemPressedBefore save the change when item "1" is
                                    // pressed.
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else if (cflEvent.ChooseFromListUID == "CFL_FinalComponent")
                                {
                                    var itemCode = dataTable.GetValue("ItemCode", 0).ToString();
                                    if (!ValidateDefaultFinalComponent(itemCode))
                                    {
                                        StatusBarTools.DisplayMessage(typeof(StatusBarTools), "DORBEFEN_BranchComponents_ThisItemDoesNotMatchTheDefaultFinalComponentRequirements", itemCode);
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                    dtData.SetValue("FComponent", currentRow, itemCode);
                                    if (form.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }

                                // Reloads the matrix from the Data table so the value written with
                                // SetValue becomes visible.
                                mtx.LoadFromDataSourceEx(false);
                                return;
                            }
                            finally
                            {
                                form.Freeze(false);
                                Memory.ReleaseComObject(mtx);
                                Memory.ReleaseComObject(itemMtx);
                                Memory.ReleaseComObject(items);
                                Memory.ReleaseComObject(dtData);
                                Memory.ReleaseComObject(dsTables);
                                Memory.ReleaseComObject(ds);
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs only for item "1" while the form is in update mode: it reads every row, writes them
        /// to OBPL, and then creates production trees. All of this happens in the Before event, so
        /// it completes before the press is handled further.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE) {
                    var data = GetData(form);
                    if (data.Count > 0)
                    {
                        SaveData(data);
                        CreateBomData(data);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// For each row with a final component and no existing product tree under that code, adds a
        /// production tree of quantity 1 with one line for the component. A failed Add shows the
        /// company's last error on the status bar and the loop moves on to the next row.
        /// </summary>
        private void CreateBomData(List<BranchConfiguration> data)
        {
            foreach(var item in data)
            {
                if (!string.IsNullOrEmpty(item.FinalComponent))
                {
                    var productTrees = (SAPbobsCOM.IProductTrees)ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
                    try
                    {
                        // One business object is used only for the existence lookup, and a
                        // separate one is filled and added, so the lookup object's loaded data is
                        // never altered.
                        if (!productTrees.GetByKey(item.FinalComponent))
                        {
                            var productTree = (SAPbobsCOM.IProductTrees)ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
                            try
                            {
                                productTree.TreeType = SAPbobsCOM.BoItemTreeTypes.iProductionTree;
                                productTree.TreeCode = item.FinalComponent;
                                productTree.Quantity = 1;
                                // The warehouse is the default warehouse of the final component item.
                                var warehouseQuery = new QueryManager();
                                warehouseQuery.SimpleTableName = "OITM";
                                warehouseQuery.SetSimpleResultFields("DfltWH");
                                warehouseQuery.SetSimpleWhereFields("ItemCode");
                                using (var warehouseRecordset = warehouseQuery.ExecuteSimpleParameters("", item.FinalComponent))
                                {
                                    // If the item is not found in OITM, the tree's Warehouse is
                                    // left unset.
                                    if (warehouseRecordset.RecordCount > 0)
                                        productTree.Warehouse = warehouseRecordset.Fields.Item("DfltWH").Value.ToString();
                                }
                                if (!string.IsNullOrEmpty(item.Component))
                                {
                                    productTree.Items.ItemCode = item.Component;
                                    productTree.Items.Quantity = 1;
                                }
                                // Items.Add is called after the first line is filled, even when
                                // the component is empty.
                                productTree.Items.Add();
                                if (productTree.Add() != 0)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(ConnectionHolder.GetCompany("").GetLastErrorDescription(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(productTree);
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(productTrees);
                    }
                }
            }
        }        

        /// <summary>
        /// Restricts this handler to events from the DORBEFEN_BranchComp form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {       
            return itemEvent.FormTypeEx == "DORBEFEN_BranchComp";            
        }

        /// <summary>
        /// Writes one UPDATE per row, so rows saved before a failing one stay saved.
        /// </summary>
        private void SaveData(List<BranchConfiguration> data)
        {            
            foreach(var item in data)
            {
                Save(item.Id, item.Component, item.FinalComponent);
            }
        }
        /// <summary>
        /// Single quotes are doubled before being placed inside N'' literals, so "A'B" is written
        /// as N'A''B'. A null argument interpolates as an empty string, which clears the column.
        /// </summary>
        private void Save(string id, string component, string finalComponent)
        {
            var query = new QueryManager();
            query.CommandText = $"UPDATE \"OBPL\" SET \"U_DefaultComp\" = N'{component?.Replace("'", "''")}', \"U_DefaultFinalComp\" = N'{finalComponent?.Replace("'", "''")}' WHERE \"BPLId\" = N'{id?.Replace("'", "''")}'";
            // The command returns no rows; the using block only disposes the recordset.
            using (var record = query.Execute(""))
            {
            }
        }

        /// <summary>
        /// Flushes the matrix, then copies BranchId, Component and FComponent from every Data table
        /// row. Rows with empty components are included, so SaveData also clears them in OBPL.
        /// </summary>
        private List<BranchConfiguration> GetData(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var itemMtx = items.Item("DataMtx");
            var mtx = itemMtx.Specific as Matrix;
            
            var ds = form.DataSources;
            var dsTables = ds.DataTables;
            var dtData = dsTables.Item("Data");
            var dtRows = dtData.Rows;

            try
            {
                mtx.FlushToDataSource();
                var returnValue = new List<BranchConfiguration>(1);
                var rowCount = dtRows.Count;
                for(int i =0; i < rowCount; i++)
                {
                    var item = new BranchConfiguration();                    
                    item.Id = dtData.GetValue("BranchId", i).ToString();
                    item.Component = dtData.GetValue("Component", i).ToString();
                    item.FinalComponent = dtData.GetValue("FComponent", i).ToString();
                    returnValue.Add(item);
                }
                return returnValue;
            }
            finally
            {
                Memory.ReleaseComObject(dtRows);
                Memory.ReleaseComObject(dtData);
                Memory.ReleaseComObject(dsTables);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(itemMtx);
                Memory.ReleaseComObject(items);
            }
        }
        /// <summary>
        /// When multiple branches are enabled and some active branch lacks a component, a Yes/No
        /// box is shown with No as the default button. Choosing No (result 2) cancels the close,
        /// and Yes lets it proceed.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {            
            if(AreBranchesEnabled())
            {
                //Check if all branches are configured
                var areAllConfigured = AreComponentsForAllBranchesDefined();
                if(!areAllConfigured)
                {
                    var result = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_BranchComponents_NotForAllBranchesTheComponentsAreDefinedInfo"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "");
                    if(result == 2)
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
        }

        /// <summary>
        /// Reads MltpBrnchs from OADM; a missing row or any value other than "Y" counts as branches
        /// disabled.
        /// </summary>
        internal static bool AreBranchesEnabled()
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "OADM";
            queryManager.SetSimpleResultFields("MltpBrnchs");

            using(var recordset = queryManager.ExecuteSimpleParameters(""))
            {
                if (recordset.RecordCount == 0)
                    return false;

                var multipleBranchesEnabled = recordset.Fields.Item("MltpBrnchs").Value.ToString();

                return multipleBranchesEnabled == "Y";
            }
        }

        /// <summary>
        /// Scans OBPL and returns false at the first branch that is not disabled, has an id, and
        /// lacks either the default component or the default final component. For example, an
        /// active branch with U_DefaultComp "C1" and an empty U_DefaultFinalComp returns false, and
        /// an empty table returns true.
        /// </summary>
        internal static bool AreComponentsForAllBranchesDefined()
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "OBPL";
            queryManager.SetSimpleResultFields("BPLId", "U_DefaultComp", "U_DefaultFinalComp", "Disabled");                

            using (var recordset = queryManager.ExecuteSimpleParameters(""))
            {
                var count = recordset.RecordCount;
                if (count == 0)
                    return true;
                for(int i = 0; i< count; i++)
                {
                    var branchId = recordset.Fields.Item("BPLId").Value.ToString();
                    var branchComponent = recordset.Fields.Item("U_DefaultComp").Value.ToString();
                    var branchFinalComponent = recordset.Fields.Item("U_DefaultFinalComp").Value.ToString();
                    string disabled = recordset.Fields.Item("Disabled").Value.ToString();
                    // Disabled is compared case-insensitively with "Y", so disabled branches never
                    // block the result.
                    var result = (!disabled.Equals("Y",StringComparison.OrdinalIgnoreCase)) && !string.IsNullOrEmpty(branchId) && (string.IsNullOrEmpty(branchComponent) || string.IsNullOrEmpty(branchFinalComponent));

                    if (result)
                        return false;
                    // MoveNext runs only after a row passes, which is enough because a failing row
                    // returns at once.
                    recordset.MoveNext();
                }
            }

            return true;
        }
        
        internal partial class BranchConfiguration
        {
            /// <summary>
            /// Starting every field as an empty string means a new instance never passes null to
            /// Save or to the string checks in CreateBomData.
            /// </summary>
            public BranchConfiguration()
            {
                Id = "";
                Component = "";
                FinalComponent = "";
            }
        }
    }
}
