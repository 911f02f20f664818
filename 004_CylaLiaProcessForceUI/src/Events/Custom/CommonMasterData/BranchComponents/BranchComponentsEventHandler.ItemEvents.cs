/*
 * Lets a user pick, for each branch shown in the "DataMtx" matrix, a default component item and a
 * default final component item, then saves them and prepares production bills of materials. Before
 * a choose-from-list opens, the handler looks up the row's branch default warehouse and limits the
 * list to items that fit the column's rules. After a pick, it checks the item again against the
 * same rules and writes it into the "Data" table. The check relies on CurrentBranchWarehouseCode
 * and IsContinuousInventory, which only the before-list step sets, so that step must run first.
 * Pressing item "1" in update mode writes every row to OBPL and creates any missing trees, and
 * closing the form asks for confirmation while an enabled branch still lacks a default.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.BranchComponents
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_BranchComp")]
    internal partial class BranchComponentsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with an empty branch warehouse, so the validators skip the warehouse comparison
        /// until OnChooseFromListBefore stores a real one.
        /// </summary>
        public BranchComponentsEventHandler()
        {
            CurrentBranchWarehouseCode = "";
        }

        /// <summary>
        /// Builds the filter for the list being opened. It reads the row's branch id, finds that
        /// branch's default warehouse, and chains one bracketed condition per rule. It cancels the
        /// list with a warning if the branch id or its warehouse is empty. It also stores the
        /// warehouse and the continuous-inventory flag for the validators used by
        /// OnChooseFromListAfter.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflCollection = form.ChooseFromLists;
            var cflEvent = itemEvent.CFL_Event;

            try
            {
                var dataSource = form.DataSources;
                var dataTables = dataSource.DataTables;
                var dataTable = dataTables.Item("Data");

                var items = form.Items;
                var item = items.Item("DataMtx");
                var matrix = item.Specific as SAPbouiCOM.Matrix;

                try
                {
                    // Flushing first makes values typed into the matrix but not yet committed
                    // visible to GetValue.
                    matrix.FlushToDataSource();
                    // Matrix rows are 1-based and data table rows 0-based, so matrix row 3 is read
                    // from table index 2.
                    var branchWarehouse = dataTable.GetValue("BranchId", itemEvent.Row - 1).ToString();
                    if (string.IsNullOrEmpty(branchWarehouse))
                    {
                        // Cancelling the before-event stops the list from opening for a row with
                        // no branch id.
                        SetBubbleEvent(false);
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Branches_NoIDForThisBranchWasFind"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        return;
                    }

                    // An empty result means the branch row was not found or has no DflWhs value,
                    // and both cases are refused below.
                    var defaultWhs = GetBranchDefaultWarehouseCode(branchWarehouse);
                    if (string.IsNullOrEmpty(defaultWhs))
                    {
                        SetBubbleEvent(false);
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Branches_ThisBranchDoesNotHaveDefaultWarehouseDefined"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        return;
                    }
                    // The Conditions collection is created by the client and cast to SAPbouiCOM.Conditions.
                    // If the cast fails, conditions is null and the following Add call throws.
                    var conditions = Core.Connection.ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions) as SAPbouiCOM.Conditions;

                    var condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "DfltWH";
                    condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    condition.CondVal = defaultWhs;
                    condition.BracketCloseNum = 1;
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;

                    // Stored here so the later validation compares the picked item against this
                    // same warehouse.
                    CurrentBranchWarehouseCode = defaultWhs;
                    // Only the value "Y" counts as continuous inventory, and in that case items
                    // must also use evaluation method "S".
                    IsContinuousInventory = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "OADM", "ContInvnt") == "Y";
                    if (IsContinuousInventory)
                    {
                        condition = conditions.Add();
                        condition.BracketOpenNum = 1;
                        condition.Alias = "EvalSystem";
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = "S";
                        condition.BracketCloseNum = 1;
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_Component")
                    {
                        // For a component all four item-type flags must be "N".
                        var aliases = new List<string> { "InvntItem", "SellItem", "PrchseItem", "AssetItem" };
                        foreach (var alias in aliases)
                        {
                            condition = conditions.Add();
                            condition.BracketOpenNum = 1;
                            condition.Alias = alias;
                            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            condition.CondVal = "N";
                            condition.BracketCloseNum = 1;
                            // AssetItem is the last alias, so its condition ends the chain with
                            // cr_NONE instead of AND.
                            condition.Relationship = alias == "AssetItem" ? SAPbouiCOM.BoConditionRelationship.cr_NONE : SAPbouiCOM.BoConditionRelationship.cr_AND;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_FinalComponent")
                    {
                        // For a final component InvntItem must be "Y", and the other six flags
                        // must be "N".
                        var aliases = new List<string> { "InvntItem", "SellItem", "PrchseItem", "AssetItem", "ManBtchNum", "ManSerNum", "Phantom" };
                        foreach (var alias in aliases)
                        {
                            condition = conditions.Add();
                            condition.BracketOpenNum = 1;
                            condition.Alias = alias;
                            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            condition.CondVal = alias == "InvntItem" ? "Y" : "N";
                            condition.BracketCloseNum = 1;
                            condition.Relationship = alias == "Phantom" ? SAPbouiCOM.BoConditionRelationship.cr_NONE : SAPbouiCOM.BoConditionRelationship.cr_AND;
                        }
                    }
                    // The list object is released right after the conditions are applied, even if
                    // SetConditions throws.
                    var list = cflCollection.Item(cflEvent.ChooseFromListUID);

                    try
                    {
                        list.SetConditions(conditions);
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(list);
                    }
                }
                finally
                {
                    // Releases every COM object taken in the outer try, whichever return or
                    // exception ends it.
                    Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    Core.DI.Tools.Memory.ReleaseComObject(item);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                    Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                    Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                Core.DI.Tools.Memory.ReleaseComObject(cflCollection);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Checks a picked item against the same rules as the CFL_Component conditions. An unknown
        /// item code fails. The warehouse must match when one is stored, and the evaluation method
        /// must be "S" under continuous inventory. Any of the four type flags set to "Y" fails. For
        /// example, DfltWH "01" against a stored "02" returns false.
        /// </summary>
        private bool ValidateDefaultComponent(string itemCode)
        {
            var query = new QueryManager();
            query.SimpleTableName = "OITM";
            query.SetSimpleResultFields(new string[] { "DfltWH", "EvalSystem", "InvntItem", "SellItem", "PrchseItem", "AssetItem" });
            query.SetSimpleWhereFields(new string[] { "ItemCode" });
            using (var rs = query.ExecuteSimpleParameters("", new object[] { itemCode }))
            {
                if (rs.RecordCount == 0)
                {
                    return false;
                }
                string defWhs = rs.Fields.Item("DfltWH").Value;
                string eval = rs.Fields.Item("EvalSystem").Value;
                string invItem = rs.Fields.Item("InvntItem").Value;
                string sellItem = rs.Fields.Item("SellItem").Value;
                string byItem = rs.Fields.Item("PrchseItem").Value;
                string asItem = rs.Fields.Item("AssetItem").Value;

                // The warehouse is compared only when OnChooseFromListBefore has stored one,
                // because an empty code skips this rule.
                if (!string.IsNullOrEmpty(CurrentBranchWarehouseCode) && defWhs != CurrentBranchWarehouseCode)
                {
                    return false;
                }
                if (IsContinuousInventory && eval != "S")
                {
                    return false;
                }
                if (invItem == "Y" || sellItem == "Y" || byItem == "Y" || asItem == "Y")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks a picked final component like the CFL_FinalComponent conditions. It applies the
        /// same warehouse and evaluation rules as ValidateDefaultComponent, then fails when
        /// InvntItem is "N" or when any of the six other flags is "Y".
        /// </summary>
        private bool ValidateDefaultFinalComponent(string itemCode)
        {
            var query = new QueryManager();
            query.SimpleTableName = "OITM";
            query.SetSimpleResultFields(new string[] { "DfltWH", "EvalSystem", "InvntItem", "SellItem", "PrchseItem", "AssetItem", "ManBtchNum", "ManSerNum", "Phantom" });
            query.SetSimpleWhereFields(new string[] { "ItemCode" });
            using (var rs = query.ExecuteSimpleParameters("", new object[] { itemCode }))
            {
                if (rs.RecordCount == 0)
                {
                    return false;
                }
                string defWhs = rs.Fields.Item("DfltWH").Value;
                string eval = rs.Fields.Item("EvalSystem").Value;
                string invItem = rs.Fields.Item("InvntItem").Value;
                string sellItem = rs.Fields.Item("SellItem").Value;
                string byItem = rs.Fields.Item("PrchseItem").Value;
                string asItem = rs.Fields.Item("AssetItem").Value;
                string batch = rs.Fields.Item("ManBtchNum").Value;
                string serial = rs.Fields.Item("ManSerNum").Value;
                string phantom = rs.Fields.Item("Phantom").Value;

                if (!string.IsNullOrEmpty(CurrentBranchWarehouseCode) && defWhs != CurrentBranchWarehouseCode)
                {
                    return false;
                }
                if (IsContinuousInventory && eval != "S")
                {
                    return false;
                }
                // Only an explicit "N" fails here, so any other InvntItem value passes this check.
                if (invItem == "N")
                {
                    return false;
                }
                if (sellItem == "Y" || byItem == "Y" || asItem == "Y" || batch == "Y" || serial == "Y" || phantom == "Y")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the DflWhs of the OBPL row whose BPLId matches, or "" when there is no such row.
        /// </summary>
        private string GetBranchDefaultWarehouseCode(string branchId)
        {
            var query = new QueryManager();
            query.SimpleTableName = "OBPL";
            query.SetSimpleResultFields(new string[] { "DflWhs" });
            query.SetSimpleWhereFields(new string[] { "BPLId" });
            using (var rs = query.ExecuteSimpleParameters("", new object[] { branchId }))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return rs.Fields.Item("DflWhs").Value.ToString();
            }
        }

        /// <summary>
        /// Handles the pick once the list closes. Only the first selected item is used. It is
        /// checked again with the validator for its column, and on success it is written to
        /// Component or FComponent at the clicked row. An OK-mode form then switches to update
        /// mode, so that OnItemPressedBefore will save it.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var choseFromListEvent = itemEvent.CFL_Event;
            var selectedObects = choseFromListEvent.SelectedObjects;

            try
            {
                // SelectedObjects can be null, so the rest runs only when something was actually
                // chosen.
                if (selectedObects != null)
                {
                    var selectedRows = selectedObects.Rows;

                    try
                    {
                        if (selectedRows.Count > 0)
                        {
                            var dataSource = form.DataSources;
                            var dataTables = dataSource.DataTables;
                            var dataTable = dataTables.Item("Data");

                            var items = form.Items;
                            var item = items.Item("DataMtx");
                            var matrix = item.Specific as SAPbouiCOM.Matrix;

                            try
                            {
                                // Freezing stops redraws while the table is changed, and the
                                // finally block unfreezes even on the early returns below.
                                form.Freeze(true);
                                matrix.FlushToDataSource();
                                // Same 1-based matrix row to 0-based table index step as in the
                                // before-event.
                                int rowIndex = itemEvent.Row - 1;
                                if (choseFromListEvent.ChooseFromListUID == "CFL_Component")
                                {
                                    string itemCode = selectedObects.GetValue("ItemCode", 0).ToString();
                                    if (!ValidateDefaultComponent(itemCode))
                                    {
                                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_BranchComponents_ThisItemDoesNotMatchTheDefaultComponentRequirements", itemCode);
                                        // The rejected item is never written, and the status bar
                                        // shows its code.
                                        SetBubbleEvent(false);
                                        return;
                                    }

                                    dataTable.SetValue("Component", rowIndex, itemCode);
                                    // Update mode is required because OnItemPressedBefore saves
                                    // only in fm_UPDATE_MODE.
                                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else if (choseFromListEvent.ChooseFromListUID == "CFL_FinalComponent")
                                {
                                    string itemCode = selectedObects.GetValue("ItemCode", 0).ToString();
                                    if (!ValidateDefaultFinalComponent(itemCode))
                                    {
                                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_BranchComponents_ThisItemDoesNotMatchTheDefaultFinalComponentRequirements", itemCode);
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                    dataTable.SetValue("FComponent", rowIndex, itemCode);
                                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                    {
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                // Reloads the matrix from the data table, so a value set through
                                // SetValue appears on screen.
                                matrix.LoadFromDataSourceEx(false);
                            }
                            finally
                            {
                                form.Freeze(false);
                                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                                Core.DI.Tools.Memory.ReleaseComObject(item);
                                Core.DI.Tools.Memory.ReleaseComObject(items);
                                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                            }
                        }
                    }
                    finally
                    {
                        // The row collection is released even when the count is zero.
                        Core.DI.Tools.Memory.ReleaseComObject(selectedRows);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(selectedObects);
                Core.DI.Tools.Memory.ReleaseComObject(choseFromListEvent);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// When button "1" is pressed in update mode, it writes all matrix rows to OBPL and then
        /// creates missing product trees. If tree creation fails, the event is cancelled, but the
        /// OBPL updates already made by SaveData are not rolled back here.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1" && form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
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
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Asks before closing while multiple branches are on and an enabled branch lacks a
        /// default. The return value 2 means the second button, "No", was pressed, so the close is
        /// cancelled, while "Yes" lets the form close.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (AreBranchesEnabled() && !AreComponentsForAllBranchesDefined())
            {
                if (Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BranchComponents_NotForAllBranchesTheComponentsAreDefinedInfo"), 2, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "") == 2)
                {
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// For each row with a final component that has no product tree yet, creates a production
        /// tree for it. The tree has quantity 1 and the final item's default warehouse, and when a
        /// component is set it gets one line with that item at quantity 1. Rows without a final
        /// component are skipped.
        /// </summary>
        private void CreateBomData(List<BranchConfiguration> data)
        {
            foreach (var item in data)
            {

                if (!string.IsNullOrEmpty(item.FinalComponent))
                {
                    // This object is used only to test whether a tree with this code already
                    // exists, and a separate object is filled for the new one.
                    var treeTypes = (SAPbobsCOM.IProductTrees)Core.Connection.ConnectionHolder
                                                        .GetCompany("")
                                                        .GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
                    if (!treeTypes.GetByKey(item.FinalComponent))
                    {
                        var bom = (SAPbobsCOM.IProductTrees)Core.Connection.ConnectionHolder
                                                        .GetCompany("")
                                                        .GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
                        bom.TreeType = SAPbobsCOM.BoItemTreeTypes.iProductionTree;
                        bom.TreeCode = item.FinalComponent;
                        bom.Quantity = 1;
                        bom.Warehouse = GetItemDefaultWarehouseCode(item.FinalComponent);
                        if (!string.IsNullOrEmpty(item.Component))
                        {
                            bom.Items.ItemCode = item.Component;
                            bom.Items.Quantity = 1;
                        }
                        bom.Items.Add();
                        // Add returns non-zero on failure. The company's last error text is then
                        // shown and the event cancelled, but the loop goes on with the remaining
                        // rows.
                        if (bom.Add() != 0)
                        {
                            SetBubbleEvent(false);
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Connection.ConnectionHolder.GetCompany("").GetLastErrorDescription(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        Core.DI.Tools.Memory.ReleaseComObject(bom);
                    }
                    // Released whether or not a new tree was created.
                    Core.DI.Tools.Memory.ReleaseComObject(treeTypes);
                }
            }
        }

        /// <summary>
        /// Returns the OITM DfltWH of the item, or "" when the item is not found, which then
        /// becomes the new tree's warehouse.
        /// </summary>
        private static string GetItemDefaultWarehouseCode(string itemCode)
        {
            var query = new QueryManager();
            query.SimpleTableName = "OITM";
            query.SetSimpleResultFields(new string[] { "DfltWH" });
            query.SetSimpleWhereFields(new string[] { "ItemCode" });
            using (var rs = query.ExecuteSimpleParameters("", new object[] { itemCode }))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return rs.Fields.Item("DfltWH").Value.ToString();
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_BranchComp reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_BranchComp";
        }

        /// <summary>
        /// Runs one UPDATE per row in list order, with nothing shown that groups them, so rows
        /// saved before an exception stay saved.
        /// </summary>
        private void SaveData(List<BranchConfiguration> data)
        {
            foreach (var item in data)
            {
                Save(item.Id, item.Component, item.FinalComponent);
            }
        }

        /// <summary>
        /// Writes both defaults into the OBPL user fields of one branch. Each value is put into an
        /// N'' Unicode literal after its quotes are doubled, and a null value is written as an
        /// empty string.
        /// </summary>
        private void Save(string id, string component, string finalComponent)
        {
            var sql = $"UPDATE \"OBPL\" SET \"U_DefaultComp\" = N'{EscapeSqlLiteral(component)}', \"U_DefaultFinalComp\" = N'{EscapeSqlLiteral(finalComponent)}' WHERE \"BPLId\" = N'{EscapeSqlLiteral(id)}'";

            var query = new QueryManager();
            query.CommandText = sql;
            // The statement is run only for its effect, and the returned object is disposed at
            // once.
            using (query.Execute(""))
            {
            }

        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its literal: A'B becomes A''B. A
        /// null value becomes "".
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Flushes the matrix and then copies every data table row, in order, into a
        /// BranchConfiguration holding its BranchId, Component and FComponent text. The list
        /// capacity of 1 is only a starting size and grows as rows are added.
        /// </summary>
        private List<BranchConfiguration> GetData(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("DataMtx");
            var matrix = item.Specific as SAPbouiCOM.Matrix;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;

            try
            {
                matrix.FlushToDataSource();
                var data = new List<BranchConfiguration>(1);
                for (int count = rows.Count, i = 0; i < count; i++)
                {
                    var branch = new BranchConfiguration
                    {
                        Id = dataTable.GetValue("BranchId", i).ToString(),
                        Component = dataTable.GetValue("Component", i).ToString(),
                        FinalComponent = dataTable.GetValue("FComponent", i).ToString()
                    };

                    data.Add(branch);
                }
                return data;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        internal partial class BranchConfiguration
        {
            /// <summary>
            /// Every field starts as "", so unset values never reach Save as null.
            /// </summary>
            public BranchConfiguration()
            {
                Id = "";
                Component = "";
                FinalComponent = "";
            }
        }

        /// <summary>
        /// Reads the company-wide MltpBrnchs setting with no where fields. It is true only for "Y"
        /// and false when OADM returns no row.
        /// </summary>
        internal static bool AreBranchesEnabled()
        {
            var query = new QueryManager();
            query.SimpleTableName = "OADM";
            query.SetSimpleResultFields(new string[] { "MltpBrnchs" });
            using (var rs = query.ExecuteSimpleParameters("", new object[] { }))
            {
                if (rs.RecordCount == 0)
                {
                    return false;
                }
                return rs.Fields.Item("MltpBrnchs").Value.ToString() == "Y";
            }
        }

        /// <summary>
        /// Walks every OBPL row and returns false at the first branch that is not disabled ("Y" in
        /// any case), has a non-empty id, and lacks a default component or a default final
        /// component. No branches, or none that qualify, gives true. For example, an enabled branch
        /// with U_DefaultComp set but U_DefaultFinalComp empty gives false.
        /// </summary>
        internal static bool AreComponentsForAllBranchesDefined()
        {
            var query = new QueryManager();
            query.SimpleTableName = "OBPL";
            query.SetSimpleResultFields(new string[] { "BPLId", "U_DefaultComp", "U_DefaultFinalComp", "Disabled" });
            using (var rs = query.ExecuteSimpleParameters("", new object[] { }))
            {
                int count = rs.RecordCount;
                if (count == 0)
                {
                    return true;
                }
                for (int i = 0; i < count; i++)
                {
                    var branchId = rs.Fields.Item("BPLId").Value.ToString();
                    var component = rs.Fields.Item("U_DefaultComp").Value.ToString();
                    var finalComponent = rs.Fields.Item("U_DefaultFinalComp").Value.ToString();
                    string disabled = rs.Fields.Item("Disabled").Value.ToString();

                    if (!disabled.Equals("Y", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(branchId) && (string.IsNullOrEmpty(component) || string.IsNullOrEmpty(finalComponent)))
                    {
                        return false;
                    }
                    // Advancing at the end of each pass is what moves the check on to the next
                    // branch, otherwise the first row would be read count times.
                    rs.MoveNext();
                }
            }
            return true;
        }
    }
}
