/*
 * Handles the add, update, delete and load data events of item costing forms. Each handler builds
 * a new item costing document through the factory, fills it from the form, and lets it validate or
 * write values back before the client goes on. Before-handlers cancel the client action with
 * SetBubbleEvent(false) when validation fails or throws. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and document in instance fields, and
 * OnFormDataUpdateAfter reads them to revalue the item where a held total cost changed. After a
 * load, per-form flags in a static dictionary let SortMatrixes sort each of four matrix panes
 * once.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events.FormEvents;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.Costing.Util;
using System.Collections.Concurrent;
using System.Collections;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    /// <summary>
    /// Handles only events whose form type is DORBEFEN_ItmCst; HandleEvent applies the same check
    /// to each event.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmCst")]
    internal class ItemCostingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Maps each form UniqueID to the pane levels 1 to 4 and whether that pane's matrix still
        /// waits for its sort. Being static, it is shared by every handler instance; each load of a
        /// form replaces that form's entry with all four flags set to true.
        /// </summary>
        private static Dictionary<string, Dictionary<int, bool>> sortedDictionary = new Dictionary<string, Dictionary<int, bool>>();

        /// <summary>
        /// Form captured by OnFormDataUpdateBefore and used by OnFormDataUpdateAfter, so the
        /// after-handler needs the before-handler to have run first for the same update.
        /// </summary>
        private Form tempForm;
        /// <summary>
        /// Document built from the form in OnFormDataUpdateBefore; OnFormDataUpdateAfter reads its
        /// item, revision, category and rolled cost rows, then loads it back into the form.
        /// </summary>
        private IItemCosting tempUdo;

        public ItemCostingDataEventHandler()
        {
        }
        /// <summary>
        /// Validates an add: the form stays frozen while a new document reads its values and runs
        /// its before-add check, which may also write values back to the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while values are read and written; the finally block
                // unfreezes on every path, including the early returns.
                form.Freeze(true);

                IItemCosting tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);


                // A false result means the document rejected the add; its ErrorDescription is
                // shown and the add is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Setting the bubble event to false stops the client from performing the add.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown, logged through ExceptionHandler and also cancels the
                // add, so a failed check never lets the record through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);

            }

        }

        /// <summary>
        /// After an add, empties the OITCItmNm, OITCItmUm and OITCItmVN user data sources; any
        /// error, such as a missing source, is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The DisposableForm is disposed when the using block ends.
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = String.Empty;
                }
                catch { }
            }
        }
        /// <summary>
        /// Validates an update without freezing the form and, unlike the other handlers, keeps the
        /// form and the document in fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);


                // On rejection, the document's ErrorDescription is passed along with the cancel.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                    return;
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Unfreezes the form here because this handler has no finally block.
                tempForm.Freeze(false);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Cancels the delete when the document's CanDelete returns false or anything throws; the
        /// form stays frozen throughout and is unfrozen in finally.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemCosting tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemCosting) as IItemCosting;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);


                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
                // Once deletion is allowed, clears the same three user data sources as
                // OnFormDataAddAfter; errors here are ignored and do not cancel the delete.
                try
                {
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = String.Empty;
                }
                catch { }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);

            }
        }

        /// <summary>
        /// No work is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, rebuilds the document from the form, sets up the matrices for the
        /// item, sets button visibility and form mode, and fills the cost holders that later
        /// updates use. It also resets this form's sort flags. Exceptions are shown and logged but
        /// not rethrown, and the form is unfrozen in finally.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemCosting udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemCosting) as IItemCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UDOBean).LoadToFormAfterLoad(form);

                // Matrix types and columns are set up only when the item has at least one row in
                // OITW; otherwise a message is shown instead.
                if (IsAtLeastOneWarehouseDefined(udo.U_ItemCode))
                {
                    // Whether the item is a stock item is looked up once and passed to each matrix
                    // and column setup call.
                    var IsStkItem = ItemUtils.IsStockItem(udo.Token, udo.U_ItemCode);
                    ItemCostingGuiTools.UpdateCostingDetailsTypes(udo);
                    ItemCostingGuiTools.UpdateCoproductsScrapTypes(udo);
                    ItemCostingGuiTools.SetCostingDetailsMatrix(form, udo, IsStkItem);
                    ItemCostingGuiTools.SetCostingDetailsColumns(form, udo, IsStkItem);
                    // Item codes of the co-products and scraps in the item's BOM, shared by the
                    // co-product and scrap column setup.
                    var coprodScrapsByPercent = GetCoproAndScrapsByPercent(udo);
                    ItemCostingGuiTools.SetCoproductsColumns(form, udo, coprodScrapsByPercent, IsStkItem);
                    ItemCostingGuiTools.SetScrapColumns(form, udo, coprodScrapsByPercent, IsStkItem);
                }
                else StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_ThereAreNoWarehousesDefinedForThisItem");

                // UpdCstBtn is hidden only when the cost category is 000 and the item valuation
                // method is S; any other pair shows it, so the state is set again on every load.
                if (udo.U_CostCategoryCode == "000" && udo.DS_ItemValuationMethod == "S")
                {
                    form.Items.Item("UpdCstBtn").Visible = false;
                }
                else
                {
                    form.Items.Item("UpdCstBtn").Visible = true;
                }

                (udo as UIUDOBean).LoadToForm(form);
                // A form in view mode stays in view mode; any other mode becomes OK mode after the
                // load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                // Records the loaded costs for this form UID. The total cost holder is filled only
                // for cost category 000, the same category OnFormDataUpdateAfter requires before
                // it revalues.
                ItemCostingTools.InitializeCostHolder(businessObjectInfo.FormUID, udo);
                if (udo.U_CostCategoryCode == "000")
                    ItemCostingTools.InitializeTotalCostHolder(businessObjectInfo.FormUID, udo);

                // Resets all four pane flags so each pane sorts once more after this load;
                // SortMatrixes sorts the current pane right away.
                var sorted = new Dictionary<int, bool>() { { 1, true }, { 2, true }, { 3, true }, { 4, true } };
                if (sortedDictionary.ContainsKey(form.UniqueID))
                    sortedDictionary[form.UniqueID] = sorted;
                else
                    sortedDictionary.Add(form.UniqueID, sorted);

                SortMatrixes(form);

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);

            }
        }

        /// <summary>
        /// Collects the distinct item codes of the co-product and scrap rows for the item's BOM,
        /// each code being both key and value. A null or empty BOM code gives an empty dictionary.
        /// Example: rows A, B, A give {A: A, B: B}.
        /// </summary>
        private Dictionary<string, string> GetCoproAndScrapsByPercent(IItemCosting udo)
        {
            var dict = new Dictionary<string, string>();
            var bomCode = API.Tools.ItemUtils.Technology.GetBomCode(udo.Token, udo.U_ItemCode, udo.U_RevCode);

            if (string.IsNullOrEmpty(bomCode))
                return dict;

            // Rows are read one at a time with MoveNext, and the recordset is disposed when the
            // using block ends.
            using (CTRecordset rs = API.Queries.Query.CostingQueries.GetCostingCoproductScrapsData(udo.Token, bomCode))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    string colIndex = rs.Fields.Item("U_ItemCode").Value;
                    // Duplicate codes are skipped so Add never throws on a repeated key.
                    if (!dict.TryGetValue(colIndex, out _))
                        dict.Add(colIndex, colIndex);
                    rs.MoveNext();
                }
            }
            return dict;
        }

        /// <summary>
        /// Sorts the matrix on the form's current pane at most once per load, using the flags in
        /// sortedDictionary; a form without an entry is left alone. The flag is cleared before the
        /// click, so a sort that throws is not retried until the next load. Example: after a load
        /// on pane 2, the call double-clicks the rowNoCol title of CoprodMtx and sets flag 2 to
        /// false; a second call on pane 2 returns at once.
        /// </summary>
        internal static void SortMatrixes(Form form)
        {
            if (!sortedDictionary.ContainsKey(form.UniqueID))
                return;

            // This pane was already sorted since the last load.
            if (!sortedDictionary[form.UniqueID][form.PaneLevel])
                return;

            sortedDictionary[form.UniqueID][form.PaneLevel] = false;

            var items = form.Items;

            try
            {
                // Pane 1 uses the col_f column of CstDtsMtx; panes 2, 3 and 4 use rowNoCol of
                // CoprodMtx, ScrapMtx and RldCPrMtx.
                switch (form.PaneLevel)
                {
                    case 1:
                        {
                            var item = items.Item("CstDtsMtx");
                            var matrix = item.Specific as Matrix;
                            var columns = matrix.Columns;
                            var column = columns.Item("col_f");
                            var title = column.TitleObject;
                            try
                            {
                                // A double-click on the column title, at row 0, triggers the
                                // client's sort on that column.
                                title.Click(BoCellClickType.ct_Double, 0);
                            }
                            finally
                            {
                                // Each COM object obtained in this case is released, innermost
                                // first, even when the click throws.
                                Memory.ReleaseComObject(title);
                                Memory.ReleaseComObject(column);
                                Memory.ReleaseComObject(columns);
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                            }
                            break;
                        }
                    case 2:
                        {
                            var item = items.Item("CoprodMtx");
                            var matrix = item.Specific as Matrix;
                            var columns = matrix.Columns;
                            var column = columns.Item("rowNoCol");
                            var title = column.TitleObject;
                            try
                            {
                                title.Click(BoCellClickType.ct_Double, 0);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(title);
                                Memory.ReleaseComObject(column);
                                Memory.ReleaseComObject(columns);
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                            }
                            break;
                        }
                    case 3:
                        {
                            var item = items.Item("ScrapMtx");
                            var matrix = item.Specific as Matrix;
                            var columns = matrix.Columns;
                            var column = columns.Item("rowNoCol");
                            var title = column.TitleObject;
                            try
                            {
                                title.Click(BoCellClickType.ct_Double, 0);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(title);
                                Memory.ReleaseComObject(column);
                                Memory.ReleaseComObject(columns);
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                            }
                            break;
                        }
                    case 4:
                        {
                            var item = items.Item("RldCPrMtx");
                            var matrix = item.Specific as Matrix;
                            var columns = matrix.Columns;
                            var column = columns.Item("rowNoCol");
                            var title = column.TitleObject;
                            try
                            {
                                title.Click(BoCellClickType.ct_Double, 0);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(title);
                                Memory.ReleaseComObject(column);
                                Memory.ReleaseComObject(columns);
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                            }
                            break;
                        }
                }
            }
            catch { }
            finally
            {
                // The Items collection is released on every path, and exceptions from any pane are
                // swallowed, so a failed sort never reaches the caller.
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// The handler accepts an event only when the form type is DORBEFEN_ItmCst.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmCst";
        }

        /// <summary>
        /// Returns true when OITW holds at least one WhsCode row for the item code; any row count
        /// above zero counts.
        /// </summary>
        private bool IsAtLeastOneWarehouseDefined(string itemCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OITW";
            qm.SetSimpleResultFields("WhsCode");
            qm.SetSimpleWhereFields("ItemCode");

            using (var rs = qm.ExecuteSimpleParameters("", itemCode))
            {
                if (rs.RecordCount == 0) return false;
                return true;
            }

        }

        private bool IsCostingDefaultRevision(string itemCode, string revCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_IDT1";
            qm.SetSimpleResultFields("U_IsCostingDefault");
            qm.SetSimpleWhereFields("U_ParentItemCode", "U_Code");
            using (var rs = qm.ExecuteSimpleParameters("", itemCode, revCode))
            {
                if (rs.RecordCount == 0) return false;
                else return rs.Fields.Item("U_IsCostingDefault").Value.ToString() == "Y";
            }
        }

        /// <summary>
        /// Completes an update using the tempForm and tempUdo stored by OnFormDataUpdateBefore. If
        /// the update succeeded and the document is in cost category 000 on the costing default
        /// revision, it compares each used rolled cost row's DS_TCTotal with the total held for its
        /// warehouse. Where they differ, it revalues the item. The held totals are then refilled
        /// from the document, and the document is loaded back into the form, with the Load user
        /// data source set around the load.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The stored form is wrapped in a DisposableForm and disposed when this handler ends.
            using (DisposableForm form = tempForm)
            {
                // All four conditions must hold. They are checked left to right, so the database
                // lookup for the default revision runs only after the first three pass. A form
                // with no entry in ItemCostingForm.TotalCostHolder skips revaluation but is still
                // reloaded.
                if (businessObjectInfo.ActionSuccess && ItemCostingForm.TotalCostHolder.ContainsKey(businessObjectInfo.FormUID) && tempUdo.U_CostCategoryCode == "000" && IsCostingDefaultRevision(tempUdo.U_ItemCode, tempUdo.U_RevCode))
                {
                    try
                    {
                        // For a BOM item, only used rows whose routing is the BOM's default
                        // routing are revalued; for other items, every used row is.
                        if (tempUdo.DS_IsBom)
                        {
                            // The Where is deferred, so CheckBomDefaultRouting runs for each row
                            // as the foreach below iterates.
                            IEnumerable<IItemCostingRolledCostPrecision> warehouseRolledCostPrecisions = tempUdo.RolledCostPrecision
                                .Where(x => (x.DS_IsUsed && CostingTools.CheckBomDefaultRouting(string.Empty, tempUdo.DS_BomTableCode, x.U_RtgCode)));
                            // When cost is managed per warehouse, each revaluation names the row's
                            // warehouse; otherwise the warehouse argument is empty.
                            if (CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty))
                            {
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    // Revalues only when the warehouse has a held total and the
                                    // new DS_TCTotal differs from it. Example: held {W1: 10, W2:
                                    // 5} and rows W1 12, W2 5, W3 8 give one revaluation, W1 to
                                    // 12. W2 is unchanged, and W3 has no held total.
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        // A failed revaluation is registered and shown with the
                                        // item and warehouse codes, and the loop goes on with the
                                        // next row.
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, warehouse.U_WhsCode).Revaluate();
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same comparison as above, but each differing row revalues the
                                // item with an empty warehouse code, so several differing rows
                                // lead to several revaluations, each with its own total.
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, string.Empty).Revaluate();
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For an item without a BOM, every used row is a candidate; the two
                            // warehouse modes below match those of the BOM branch.
                            IEnumerable<IItemCostingRolledCostPrecision> warehouseRolledCostPrecisions = tempUdo.RolledCostPrecision.Where(x => x.DS_IsUsed);
                            if (CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty))
                            {
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, warehouse.U_WhsCode).Revaluate();
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, string.Empty).Revaluate();
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception stops the remaining revaluations; it is logged and shown on
                        // the status bar, and the held totals are still refilled below.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }

                    // Replaces the held totals with those of the saved document, so the next
                    // update compares against them.
                    ItemCostingTools.InitializeTotalCostHolder(businessObjectInfo.FormUID, tempUdo);
                }

                try
                {
                    // Adds the Load user data source; any error from Add is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                // Writes the document's values back to the form and unfreezes it; on failure the
                // error is shown and logged, and the form is still unfrozen.
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    tempForm.Freeze(false);
                }

                try
                {
                    // Sets Load to 7 after the form reload; any error, such as a missing source,
                    // is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").ValueEx = "7";
                }
                catch { }
            }
        }
    }
}
