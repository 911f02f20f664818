/*
 * Handles the data events of item master data forms of type 150 and keeps the related item
 * details, preferred vendors, bill of materials descriptions and costing records in step with the
 * item being saved. The load-after handler records each form's loaded item code in
 * ItemMasterDataForm.ItemCodes, keyed by form UID. The before handlers check changes against that
 * baseline and can refuse an update or delete through SetBubbleEvent(false, ...). The after
 * handlers create, rename or refresh the item details and apply the planning and inventory entries
 * waiting in ItemMasterDataForm's per-form dictionaries, then clear those entries. Static fields
 * carry values from the update-before handler to the update-after handler, so those two calls are
 * expected to come in pairs for one form.
 */
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Documents.Costing.Synchronization;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.API.DynamicCosting.Synchronization;
using CylaLia.ProcessForce.API.Queries.Costing;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.Queries.PriceLists;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using CylaLia.ProcessForce.API.Services;
using CylaLia.ProcessForce.API.Tools;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    /// <summary>
    /// Attached to form type 150 through EnableEvent, and HandleEvent accepts only that form type.
    /// Several secondary steps catch and drop their own exceptions, so a failure there ends only
    /// that step and does not stop the handler that called it.
    /// </summary>
    [EnableEvent("150")]
    internal class ItemMasterDataDataEventHandler : ApplicationDataEvent
    {
        public ItemMasterDataDataEventHandler()
        { costingItemCode = ""; }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        { }

        /// <summary>
        /// Called from OnFormDataAddAfter once the add has succeeded. It either builds fresh item
        /// details with one default revision, or clones the details of the item named in CCtemCode.
        /// Errors are reported on screen and are not rethrown.
        /// </summary>
        private void CreateItemDetails(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            // CCtemCode is a form user data source that holds the code of a source item. An empty
            // value means there is no source item, and the fresh-details path is always taken.
            string CCtemCode = form.DataSources.UserDataSources.Item("CCtemCode").Value.Trim();
            // Declared outside the try block so that the catch can name the item in its status bar
            // message. It stays empty if the failure happens before OITM is read.
            string itemCode = "";
            try
            {
                var dsItem = form.DataSources.DBDataSources.Item("OITM");

                string newItemCode = dsItem.GetValue("ItemCode", 0).TrimEnd();
                itemCode = newItemCode;
                string newEvalSystem = dsItem.GetValue("EvalSystem", 0).TrimEnd();
                string newManBtchNum = dsItem.GetValue("ManBtchNum", 0).Trim();
                string newManSerNum = dsItem.GetValue("ManSerNum", 0).Trim();
                string currentEvalSystem = string.Empty;
                string currentManBtchNum = string.Empty;
                string currentManSerNum = string.Empty;

                // Reads the source item's valuation method and batch and serial flags so they can
                // be compared with the new item. If CCtemCode is empty these three values stay
                // empty strings.
                if (!string.IsNullOrEmpty(CCtemCode))
                {
                    var qManager = new QueryManager();
                    qManager.SimpleTableName = "OITM";
                    qManager.SetSimpleResultFields("EvalSystem", "ManBtchNum", "ManSerNum");
                    qManager.SetSimpleWhereFields("ItemCode");
                    using (CTRecordset result = qManager.ExecuteSimpleParameters(string.Empty, CCtemCode))
                    {
                        currentEvalSystem = result.Fields.Item("EvalSystem").Value;
                        currentManBtchNum = result.Fields.Item("ManBtchNum").Value;
                        currentManSerNum = result.Fields.Item("ManSerNum").Value;
                    }
                }

                if (!string.IsNullOrEmpty(newItemCode))
                {
                    costingItemCode = newItemCode;
                }

                // Fresh details are built when there is no source item or when any of the three
                // values differs. Example: a source with EvalSystem "S", ManBtchNum "N", ManSerNum
                // "N" and a new item with the same three values goes to the clone branch below; a
                // new item with EvalSystem "A" gets fresh details instead.
                if (string.IsNullOrEmpty(CCtemCode) || !newEvalSystem.Equals(currentEvalSystem) || !newManBtchNum.Equals(currentManBtchNum) || !newManSerNum.Equals(currentManSerNum))
                {
                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;

                    // Details are created only if none exist yet for the new code. Existing
                    // details for that code are left untouched, and nothing is added.
                    if (itemDetails.GetByItemCode(newItemCode) == false)
                    {
                        // The revision code and name come from the first row of the configuration
                        // table. The query has no where fields.
                        QueryManager qManager = new QueryManager();
                        qManager.SimpleTableName = "@DORBEFEN_CONFIG";
                        qManager.SetSimpleResultFields("U_RevCode", "U_RevName");
                        using (CTRecordset result = qManager.ExecuteSimpleParameters(string.Empty))
                        {
                            // The single new revision is marked as default, active, MRP default
                            // and costing default. Its planning values are copied from the item's
                            // OITM row.
                            itemDetails.U_ItemCode = newItemCode;
                            itemDetails.Revisions.U_Code = result.Fields.Item("U_RevCode").Value;
                            itemDetails.Revisions.U_Description = result.Fields.Item("U_RevName").Value;
                            itemDetails.Revisions.U_Default = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                            itemDetails.Revisions.U_Status = CylaLia.ProcessForce.API.Enumerators.RevisionStatus.Active;
                            itemDetails.Revisions.U_IsMrpDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                            itemDetails.Revisions.U_IsCostingDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;

                            itemDetails.Revisions.U_PlanningMethod = dsItem.GetValue("PlaningSys", 0).Trim();
                            itemDetails.Revisions.U_ProcurementMethod = dsItem.GetValue("PrcrmntMtd", 0).Trim();
                            itemDetails.Revisions.U_ComponentWH = dsItem.GetValue("CompoWH", 0).Trim();
                            itemDetails.Revisions.U_ILeadTime = dsItem.GetValue("U_ILeadTime", 0).Trim();

                            // Only an exact "Y" maps to Yes. Any other value, including an empty
                            // one, maps to No.
                            itemDetails.Revisions.U_ManagInvByWhs = dsItem.GetValue("ByWh", 0).Trim() == "Y" ? CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes : CylaLia.ProcessForce.API.Enumerators.YesNoType.No;

                            // These locals act as out targets. When a parse fails, the matching
                            // revision field is not assigned at all and keeps whatever value the
                            // new document gives it.
                            int internalOrderIntervalValue = 0;
                            double internalOrderMultipleValue = 0.0;
                            int internalLeadTime = 0;
                            int internalToleranceDays = 0;
                            double minOrderQty = 0.0;
                            double maxOrderQty = 0.0;

                            // NumberStyles.Any with the invariant culture accepts padded or signed
                            // integers, so "5" gives 5. An empty OITM value fails the parse, and
                            // U_OrderInterval is not set.
                            if (Int32.TryParse(dsItem.GetValue("OrdrIntrvl", 0).Trim(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out internalOrderIntervalValue))
                            {
                                itemDetails.Revisions.U_OrderInterval = internalOrderIntervalValue;
                            }

                            if (Int32.TryParse(dsItem.GetValue("LeadTime", 0).Trim(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out internalLeadTime))
                            {
                                itemDetails.Revisions.U_LeadTime = internalLeadTime;
                            }

                            if (Int32.TryParse(dsItem.GetValue("ToleranDay", 0).Trim(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out internalToleranceDays))
                            {
                                itemDetails.Revisions.U_ToleranceDays = internalToleranceDays;
                            }

                            // NumberStyles.Float allows a sign, a decimal point and an exponent
                            // but no thousands separator. Under the invariant culture "2.5" parses
                            // to 2.5, while "2,5" and "1,000" fail and leave the field unset.
                            if (Double.TryParse(dsItem.GetValue("OrdrMulti", 0).Trim(), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out internalOrderMultipleValue))
                            {
                                itemDetails.Revisions.U_OrderMultiple = internalOrderMultipleValue;
                            }

                            if (Double.TryParse(dsItem.GetValue("MinOrdrQty", 0).Trim(), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out minOrderQty))
                            {
                                itemDetails.Revisions.U_MinOrderQty = minOrderQty;
                            }

                            if (Double.TryParse(dsItem.GetValue("U_MaxOrdrQty", 0).Trim(), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out maxOrderQty))
                            {
                                itemDetails.Revisions.U_MaxOrderQty = maxOrderQty;
                            }

                            // Inventory values entered on the form are waiting here, keyed by form
                            // UID. They are applied before Add, so the new details are saved with
                            // them in a single write.
                            if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(form.UniqueID))
                            {
                                var updateData = ItemMasterDataForm.ItemInventoryDataStatus[form.UniqueID];

                                if (updateData != null)
                                {
                                    // Only values that were actually entered (HasValue) overwrite
                                    // the revision fields; the rest keep what was set above.
                                    foreach (var revision in itemDetails.Revisions)
                                    {
                                        if (updateData.IsManagedByWhs.HasValue)
                                            revision.U_ManagInvByWhs = updateData.IsManagedByWhs.Value ? CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes : CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                                        if (updateData.MinQty.HasValue)
                                            revision.U_MinStock = updateData.MinQty.Value;
                                        if (updateData.MaxQty.HasValue)
                                            revision.U_MaxStock = updateData.MaxQty.Value;
                                        if (updateData.ReqQty.HasValue)
                                            revision.U_ReqStock = updateData.ReqQty.Value;
                                    }

                                    // Each warehouse entry is matched to inventory lines by
                                    // warehouse code. Its minimum, maximum and required quantities
                                    // are read with .Value, so every entry must carry all three.
                                    foreach (var data in updateData.WhsElems)
                                    {
                                        foreach (var lineRev in itemDetails.InventoryLines)
                                        {
                                            if (lineRev.U_WhsCode == data.Key)
                                            {
                                                lineRev.U_MinStock = data.Value.MinQty.Value;
                                                lineRev.U_MaxStock = data.Value.MaxQty.Value;
                                                lineRev.U_ReqStock = data.Value.ReqQty.Value;
                                            }
                                        }
                                    }
                                }

                                // The entry is removed even when it was null, so the
                                // SynchronizeItemDetails call in OnFormDataAddAfter does not find
                                // it and apply it a second time.
                                ItemMasterDataForm.ItemInventoryDataStatus.Remove(form.UniqueID);
                            }

                            // A non-zero result from Add means the details were not saved. This is
                            // an after event, so the OITM item itself is already stored at this
                            // point.
                            if (itemDetails.Add() != 0)
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsError", newItemCode));
                            }
                        }
                    }
                }
                else
                {
                    // Clone path: the source item's details are loaded, re-keyed to the new code
                    // and added as a new record. If the source has no details, nothing is created.
                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    if (itemDetails.GetByItemCode(CCtemCode) == true)
                    {
                        (itemDetails as UDOBean).Clone();
                        itemDetails.U_ItemCode = newItemCode;

                        // When the configuration flag U_DsbCpRv is "Y" (compared without regard to
                        // case), the copied revisions are dropped and replaced by one default
                        // revision built from the configuration row.
                        if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DsbCpRv").Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The count is read once before the loop because every deletion at
                            // position 0 shrinks the collection. Example: with 3 revisions, three
                            // deletions at position 0 empty it.
                            var rdc = itemDetails.Revisions.Count;
                            for (int i = 0; i < rdc; i++)
                            {
                                itemDetails.Revisions.DelRowAtPos(0);
                            }

                            var qManager = new QueryManager();
                            qManager.SimpleTableName = "@DORBEFEN_CONFIG";
                            qManager.SetSimpleResultFields("U_RevCode", "U_RevName");
                            using (CTRecordset result = qManager.ExecuteSimpleParameters(string.Empty))
                            {
                                itemDetails.U_ItemCode = newItemCode;
                                itemDetails.Revisions.U_Code = result.Fields.Item("U_RevCode").Value;
                                itemDetails.Revisions.U_Description = result.Fields.Item("U_RevName").Value;
                                itemDetails.Revisions.U_Default = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                                itemDetails.Revisions.U_Status = CylaLia.ProcessForce.API.Enumerators.RevisionStatus.Active;
                                itemDetails.Revisions.U_IsMrpDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                                itemDetails.Revisions.U_IsCostingDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                            }
                        }

                        // Adds the cloned details, with either the copied revisions or the single
                        // configured one.
                        if (itemDetails.Add() != 0)
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsError", newItemCode));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and shows its message. The status bar line below then names
                // the item code that was read before the failure.
                ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsException", ex.Message), true, ex);
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsItemCode", itemCode), SAPbouiCOM.BoMessageTime.bmt_Medium, false);
            }
        }

        /// <summary>
        /// Runs after the add of an item. The ItemCodes reset at the end runs whether the add
        /// succeeded or not.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            var dsItem = dbDataSources.Item("OITM");
            // Read before the try block so that the finally block can release the data source
            // wrappers obtained here.
            string itemCode = dsItem.GetValue("ItemCode", 0).TrimEnd();

            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // Runs before the synchronisation below, so that the details the
                    // synchronisation loads already exist.
                    CreateItemDetails(businessObjectInfo);

                    // Synchronizes, and so clears, whichever planning or inventory pending entries
                    // still exist for this form (CreateItemDetails may already have removed the
                    // inventory entry), so none is left for the next item on the form.
                    if (ItemMasterDataForm.ItemPlaningDataStatus.TryGetValue(form.UniqueID, out var itemPlaningDataUpdateStatus) | ItemMasterDataForm.ItemInventoryDataStatus.TryGetValue(form.UniqueID, out var inventoryDataUpdateStatus))
                    {
                        // SynchronizeItemDetails applies only entries whose SynchronizeData flag
                        // is true. The null checks cover whichever TryGetValue found nothing.
                        if (itemPlaningDataUpdateStatus != null) itemPlaningDataUpdateStatus.SynchronizeData = true;
                        if (inventoryDataUpdateStatus != null) inventoryDataUpdateStatus.SynchronizeData = true;
                        SynchronizeItemDetails(itemCode, form.UniqueID, businessObjectInfo);
                    }

                    // Clears the source item code so that a later add on the same form does not
                    // clone from the same source.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;

                    // Runs last, once the item details exist, so the costing queries can find the
                    // new item.
                    UpdateFixedAndVariableValues(businessObjectInfo);
                }
            }
            finally
            {
                // Releases the COM wrappers for the OITM data source and its parent collections.
                Memory.ReleaseComObject(dsItem, dbDataSources, dataSources);
            }

            // An empty baseline makes OnFormDataUpdateBefore skip its rename checks and makes
            // OnFormDataDeleteBefore refuse, until a load event records a code again.
            if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
            {
                ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = string.Empty;
            }
        }

        /// <summary>
        /// Runs two system queries that update the fixed and variable values of item costing
        /// details and of rolled costs for the current item. If the first one throws, the method
        /// returns and the second does not run.
        /// </summary>
        private void UpdateFixedAndVariableValues(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            var di = form.DataSources;
            var dbds = di.DBDataSources;
            var dsItem = dbds.Item("OITM");

            try
            {
                string newItemCode = dsItem.GetValue("ItemCode", 0).TrimEnd();

                // An item without a code has nothing to update.
                if (string.IsNullOrEmpty(newItemCode))
                {
                    return;
                }

                try
                {
                    BaseSystemQueries systemQueries = new BaseSystemQueries();

                    // The returned object is disposed straight away; only the side effect of the
                    // query is wanted.
                    using (systemQueries.UpdateItemCostingDetailsFixedAndVariableValues(string.Empty, newItemCode)) { }
                }
                catch (Exception) { return; }

                try
                {
                    BaseSystemQueries systemQueries = new BaseSystemQueries();

                    using (systemQueries.UpdateItemRolledCostsFixedAndVariableValues(string.Empty, newItemCode)) { }
                }
                catch (Exception) { return; }
            }
            finally { Memory.ReleaseComObject(dsItem, dbds, di, form); }
        }

        private string GetItemCostingCode(string itemCode, string revCode, string costCategory)
        {
            string result = "";
            try
            {
                var qManager = new QueryManager();
                qManager.SimpleTableName = "@DORBEFEN_OITC";
                qManager.SetSimpleResultFields("Code");
                qManager.SetSimpleWhereFields(new string[]{ "U_ItemCode",
                                                            "U_RevCode",
                                                            "U_CostCategoryCode"});

                using (CTRecordset result1 = qManager.ExecuteSimpleParameters(string.Empty, itemCode, revCode, costCategory))
                {
                    if (result1.RecordCount == 0)
                    {
                        return "";
                    }
                    else
                    {
                        result = result1.Fields.Item("Code").Value;
                    }
                }
            }
            catch { return ""; }
            return result;
        }

        /// <summary>
        /// When this flag is false at the time of an update, OnFormDataUpdateAfter skips the bill
        /// of materials description refresh for that one update and sets the flag back to true.
        /// </summary>
        public static bool CanUpdateBillOfMaterialDescription = true;

        /// <summary>
        /// Validates an item update before it is saved and can refuse it. It also keeps the
        /// preferred vendor record in step, renames item details when the item code changes, and
        /// marks pending planning and inventory entries for synchronisation. Any exception that
        /// reaches the outer catch refuses the update with its message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                string currentItemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                // Stored in a static field and read by OnFormDataUpdateAfter for the item group
                // check. It is set before any check can return, so the value is there even when
                // the update is refused.
                _UpdateItemCode = currentItemCode;
                if (!string.IsNullOrEmpty(currentItemCode))
                {
                    costingItemCode = currentItemCode;
                }
                string itemInventory = form.DataSources.DBDataSources.Item("OITM").GetValue("InvntItem", 0).TrimEnd();
                string itemPhantom = form.DataSources.DBDataSources.Item("OITM").GetValue("Phantom", 0).TrimEnd();

                // An item that has a bill of materials header cannot become both non-inventory and
                // non-phantom. Example: InvntItem "N" with Phantom "N" and a header in OBOM is
                // refused; the same item with Phantom "Y" passes.
                if (CheckBillOfMaterialsHeaderAssignment(currentItemCode) && itemInventory == "N" && itemPhantom == "N")
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataNonPhantomAndNonStockWhileBomExists"));
                    return;
                }

                // The baseline code is the one recorded by OnFormDataLoadAfter, or the one set
                // after the last update, for this form.
                string oldItemCode = ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) ? ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] : "";
                // The code of an item used as the MRP component item cannot change. Example:
                // baseline "X", new code "Y", and "X" is that component item, so the update is
                // refused.
                if (!string.IsNullOrEmpty(currentItemCode) && !string.IsNullOrEmpty(oldItemCode)
                    && currentItemCode != oldItemCode && CheckMrpDumbItemCode(oldItemCode))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged1"));
                    return;
                }

                // When the current item is that component item, its flags must still match
                // CheckDumbItemData; otherwise the update is refused and a second message goes to
                // the status bar.
                if (!string.IsNullOrEmpty(currentItemCode) && CheckMrpDumbItemCode(currentItemCode) && !CheckDumbItemData(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged1"));
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged2");
                    return;
                }

                // Errors in this preferred vendor block are caught and dropped, so they never
                // refuse the update.
                try
                {
                    string preferredVendor = form.DataSources.DBDataSources.Item("OITM").GetValue("CardCode", 0).TrimEnd();

                    // Acts only when OITM names a vendor that MRP does not already report as the
                    // item's default preferred vendor.
                    if (!string.IsNullOrEmpty(currentItemCode) && !string.IsNullOrEmpty(preferredVendor)
                        && !new MRPBaseQueries().IsVendorTheDefaultPreferredVendor(string.Empty, currentItemCode, preferredVendor))
                    {
                        // An empty id means the item has no preferred vendors record yet, so one
                        // is created; otherwise the existing record is loaded and extended.
                        string preferredVendorsId = GetPreferredVendorsId(currentItemCode);
                        if (string.IsNullOrEmpty(preferredVendorsId))
                        {
                            IPreferredVendors preferredVendors = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors);
                            preferredVendors.U_ItemCode = currentItemCode;
                            // Points at the last row of the new document's rows, which receives
                            // the vendor.
                            preferredVendors.Rows.SetCurrentLine(preferredVendors.Rows.Count - 1);
                            DateTime currentDate = ConnectionHolder.GetCompanyDate(string.Empty);
                            // The new vendor row runs from the company date to the last day of
                            // that date's year.
                            DateTime endYear = new DateTime(currentDate.Year, 12, 31);
                            // The row takes the item code from the header.
                            preferredVendors.Rows.U_ItemCode = preferredVendors.U_ItemCode;
                            preferredVendors.Rows.U_VendorCode = preferredVendor;
                            preferredVendors.Rows.U_IsDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                            preferredVendors.Rows.U_Percentage = 0;
                            preferredVendors.Rows.U_StartDate = currentDate;
                            preferredVendors.Rows.U_EndDate = endYear;
                            // The filled row is committed with Rows.Add before the vendor is made
                            // the default and the record is added. The result of the final Add is
                            // not checked.
                            preferredVendors.Rows.Add();
                            preferredVendors.SetDefaultVendor(preferredVendor);
                            preferredVendors.Add();
                        }
                        else
                        {
                            IPreferredVendors preferredVendors = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors);
                            // A result of 0 means the record was loaded; any other result skips
                            // the update altogether.
                            if (preferredVendors.GetByKey(preferredVendorsId) == 0)
                            {
                                preferredVendors.Rows.SetCurrentLine(preferredVendors.Rows.Count - 1);
                                // A filled last row is kept: the vendor goes on a new row after it.
                                if ((preferredVendors.Rows as PreferredVendorsRows).IsFilled)
                                    preferredVendors.Rows.Add();
                                DateTime currentDate = ConnectionHolder.GetCompanyDate(string.Empty);
                                DateTime endYear = new DateTime(currentDate.Year, 12, 31);
                                preferredVendors.Rows.U_ItemCode = preferredVendors.U_ItemCode;
                                preferredVendors.Rows.U_VendorCode = preferredVendor;
                                preferredVendors.Rows.U_IsDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                                preferredVendors.Rows.U_Percentage = 0;
                                preferredVendors.Rows.U_StartDate = currentDate;
                                preferredVendors.Rows.U_EndDate = endYear;
                                preferredVendors.Rows.Add();
                                preferredVendors.SetDefaultVendor(preferredVendor);
                                // Period percentage validation is turned off for this update only.
                                // The result of Update is not checked.
                                preferredVendors.ValidatePeriodsPercentage = false;
                                preferredVendors.Update();
                            }
                        }
                    }
                }
                catch { }

                // The rename handling below runs only when the form has a non-empty baseline code.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) && !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                {
                    string newItemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                    if (!string.IsNullOrEmpty(newItemCode))
                    {
                        // Codes that differ mean the item is being renamed. Example: baseline
                        // "A100" and data source "A200".
                        if (ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] != newItemCode)
                        {
                            // An item still used by bills of materials or manufacturing orders
                            // cannot be renamed, and the update is refused.
                            if (CheckBillOfMaterialsAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataUpdate_BillOfMaterialsAreAssignedInfo"));
                                return;
                            }

                            if (CheckManufacturingOrderAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataUpdate_ManufacturingOrdersAreAssignedInfo"));
                                return;
                            }

                            // Records the old and new codes for this form in the static
                            // dictionaries. OnFormDataUpdateAfter runs costing synchronisation
                            // only when both entries are present and then removes them.
                            try
                            {
                                var formId = form.UniqueID;
                                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(formId))
                                {
                                    ItemCostingSynchronizationOldItemCodes[formId] = ItemMasterDataForm.ItemCodes[formId];
                                }
                                else
                                {
                                    ItemCostingSynchronizationOldItemCodes.Add(formId, ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);
                                }

                                if (ItemCostingSynchronizationNewItemCodes.ContainsKey(formId))
                                {
                                    ItemCostingSynchronizationNewItemCodes[formId] = newItemCode;
                                }
                                else
                                {
                                    ItemCostingSynchronizationNewItemCodes.Add(formId, newItemCode);
                                }
                            }
                            catch
                            {
                            }

                            // Loads the details under the old code. An empty U_ItemCode afterwards
                            // means none were found, and the rename is skipped.
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetails.GetByItemCode(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);
                            if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                            {
                                itemDetails.U_ItemCode = newItemCode;
                                // Called before Update, so the update is treated as a deliberate
                                // change of item code.
                                itemDetails.MarkIntentionalItemCodeChange();

                                // A failed rename is flagged through SetBubbleEvent, but the
                                // method carries on and still marks the pending entries below.
                                if (itemDetails.Update() != 0)
                                {
                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                                }
                            }
                        }

                        // Pending planning and inventory entries are asked to synchronise whenever
                        // there is a baseline and a current code, whether or not the code changed.
                        if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(businessObjectInfo.FormUID))
                        {
                            var data = ItemMasterDataForm.ItemPlaningDataStatus[businessObjectInfo.FormUID];
                            data.AskForSynchronization();
                        }
                        if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(businessObjectInfo.FormUID))
                        {
                            var data = ItemMasterDataForm.ItemInventoryDataStatus[businessObjectInfo.FormUID];
                            data.AskForSynchronization();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Refuses the update, passing along the exception message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemException", ex.Message));
            }
        }

        /// <summary>
        /// Returns the Code of the first preferred vendors row for the item. It returns an empty
        /// string when the item code is empty or no row exists.
        /// </summary>
        private string GetPreferredVendorsId(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return "";
            }

            var qManager = new QueryManager();
            qManager.SimpleTableName = "@DORBEFEN_OPVR";
            qManager.SetSimpleResultFields("Code");
            qManager.SetSimpleWhereFields("U_ItemCode");

            using (CTRecordset result1 = qManager.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                if (result1.RecordCount == 0)
                {
                    return "";
                }
                else
                {
                    return result1.Fields.Item("Code").Value;
                }
            }
        }

        /// <summary>
        /// True when OBOM has a non-empty Code for a row whose U_ItemCode is the given item.
        /// </summary>
        private bool CheckBillOfMaterialsHeaderAssignment(string itemCode)
        {
            if (string.IsNullOrEmpty(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OBOM", "Code", "U_ItemCode", itemCode)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs after an item update. It refreshes the form's baseline code, refreshes the item's
        /// inventory lines and bill of materials descriptions, runs costing synchronisation after a
        /// rename, revaluates, checks for an item group change, and finally applies pending
        /// planning and inventory entries.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var currentItemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();

            try
            {
                // The baseline becomes the saved code, so a later rename compares against it. If
                // this throws, an error is shown and the form is closed.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                {
                    ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = currentItemCode;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_CannotUpdateItemStaticCollection", ex.Message);
                form.Close();
            }


            if (!string.IsNullOrEmpty(currentItemCode))
            {
                // Passes the inventory line refresh to AEJobManager.ExecuteIfJobIsDisabled under
                // the RestoreItemDetailsJob job name.
                AEJobManager.ExecuteIfJobIsDisabled(
                    string.Empty,
                    "ProcessForce",
                    "RestoreItemDetailsJob", () =>
                    {
                        UpdateInventoryLines(currentItemCode);
                    }, true);

                if (CanUpdateBillOfMaterialDescription)
                {
                    try
                    {
                        // Each returned row holds a bill of materials Code and the ItemName to
                        // write into it as U_Description.
                        using (var rs = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.UpdateItemDescOnBOM(string.Empty, currentItemCode))
                        {
                            while (!rs.EoF)
                            {
                                var BOMCode = rs.Fields.Item("Code").Value;
                                var BOMName = rs.Fields.Item("ItemName").Value;

                                // A failure on one bill of materials is logged and the loop moves
                                // on to the next row. A failure of the query itself is caught and
                                // dropped below.
                                try
                                {
                                    var bomBom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;

                                    var btmbom = (UDOBean)bomBom;

                                    btmbom.GetByKey(BOMCode);
                                    bomBom.U_Description = BOMName;
                                    bomBom.Update();
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("UpdateBOMDescriptionFailed", BOMCode, ex.Message), true, ex);
                                }

                                rs.MoveNext();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    CanUpdateBillOfMaterialDescription = true;
                }
            }

            var formId = form.UniqueID;

            try
            {
                // Both dictionaries have entries for this form only after a rename in
                // OnFormDataUpdateBefore. The synchronizer is given the old code.
                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(formId) && ItemCostingSynchronizationNewItemCodes.ContainsKey(formId))
                {
                    AEJobManager.ExecuteIfJobIsDisabled(
                        string.Empty,
                        "ProcessForce",
                        "RestoreItemCostingEventBusJob", () =>
                        {
                            new ItemCostingDbSynchronizer(string.Empty)
                            { ItemCode = ItemCostingSynchronizationOldItemCodes[formId] }.Execute();
                        }, true);
                }
            }
            catch
            { }
            finally
            {
                // Both entries are removed whatever happened above, so a rename never carries over
                // into a later update on the same form.
                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(formId))
                {
                    ItemCostingSynchronizationOldItemCodes.Remove(formId);
                }

                if (ItemCostingSynchronizationNewItemCodes.ContainsKey(formId))
                {
                    ItemCostingSynchronizationNewItemCodes.Remove(formId);
                }
            }

            // Only a successful update clears the source item code and revaluates the item
            // costing.
            if (businessObjectInfo.ActionSuccess)
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
                Revaluate(businessObjectInfo.FormUID);
            }

            try
            {
                // The detection query runs first, then a one-button message box, which returns 1
                // when Ok is clicked. The empty-code check comes last in the condition.
                if (DetectItemGroupCodeChange(_UpdateItemCode) && (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroupOnItemMasterDataChanged"), 1, "Ok", "", "") == 1) && !string.IsNullOrEmpty(_UpdateItemCode))
                {
                    bool result = new ItemGroupDataSynchronizer(string.Empty, _UpdateItemCode).Synchronize();

                    if (!result)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemGroup_CostingDataUpdateFailure");
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess");
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Cleared in all cases so that the next update starts without an old code.
                _UpdateItemCode = "";
            }

            string temp;
            // Uses the baseline that was set to the current code at the start of this method.
            if (ItemMasterDataForm.ItemCodes.TryGetValue(formId, out temp) && !string.IsNullOrEmpty(temp))
            {
                SynchronizeItemDetails(temp, formId, businessObjectInfo);
            }
        }

        /// <summary>
        /// Applies the form's pending planning entry and then its pending inventory entry to every
        /// revision of the item's details, and saves each with its own Update. Entries are removed
        /// in finally blocks whether or not they were applied, and errors are dropped.
        /// </summary>
        private void SynchronizeItemDetails(string itemCode, string formId, PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formId))
                {
                    var data = ItemMasterDataForm.ItemPlaningDataStatus[formId];

                    // Only entries whose SynchronizeData flag is set are applied. An entry without
                    // the flag is still removed by the finally block.
                    if (data.SynchronizeData)
                    {
                        if (ItemMasterDataForm.ItemCodes.ContainsKey(formId))
                        {
                            // An empty code returns from inside the first try block. The finally
                            // block still removes the planning entry, but the inventory block
                            // below does not run.
                            if (string.IsNullOrEmpty(itemCode))
                            {
                                return;
                            }
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetails.GetByItemCode(itemCode);
                            if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                            {
                                // Only planning values that are present overwrite the revision
                                // fields. Reference values are checked for null, and the internal
                                // lead time scope for null or empty.
                                foreach (var revision in itemDetails.Revisions)
                                {
                                    if (data.PlaningMethod != null)
                                        revision.U_PlanningMethod = data.PlaningMethod;
                                    if (data.ProcurementMethod != null)
                                        revision.U_ProcurementMethod = data.ProcurementMethod;
                                    if (data.ComponentWhs != null)
                                        revision.U_ComponentWH = data.ComponentWhs;
                                    if (data.OrderInterval.HasValue)
                                        revision.U_OrderInterval = data.OrderInterval.Value;
                                    if (data.OrderMultiple.HasValue)
                                        revision.U_OrderMultiple = (double)data.OrderMultiple.Value;
                                    if (data.LeadTime.HasValue)
                                        revision.U_LeadTime = data.LeadTime.Value;
                                    if (data.ToleranceDays.HasValue)
                                        revision.U_ToleranceDays = data.ToleranceDays.Value;
                                    if (data.InternalLeadTime != null)
                                        revision.U_ILeadTime = data.InternalLeadTime;
                                    if (data.MinimumOrderQuantity.HasValue)
                                        revision.U_MinOrderQty = (double)data.MinimumOrderQuantity.Value;
                                    if (data.MaximumOrderQuantity.HasValue)
                                        revision.U_MaxOrderQty = (double)data.MaximumOrderQuantity.Value;
                                    if(!string.IsNullOrEmpty(data.InternalLeadTimeScope))
                                        revision.U_ILeadTimeScope = data.InternalLeadTimeScope;
                                }

                                // A failed save is reported with the form's baseline code taken
                                // from ItemCodes.
                                if (itemDetails.Update() != 0)
                                {
                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formId))
                {
                    ItemMasterDataForm.ItemPlaningDataStatus.Remove(formId);
                }
            }

            try
            {
                if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(formId))
                {
                    var data = ItemMasterDataForm.ItemInventoryDataStatus[formId];

                    if (data.SynchronizeData)
                    {
                        if (ItemMasterDataForm.ItemCodes.ContainsKey(formId))
                        {
                            if (string.IsNullOrEmpty(itemCode))
                            {
                                return;
                            }
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetails.GetByItemCode(itemCode);
                            if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                            {
                                foreach (var revision in itemDetails.Revisions)
                                {
                                    if (data.IsManagedByWhs.HasValue)
                                        revision.U_ManagInvByWhs = data.IsManagedByWhs.Value ? CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes : CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                                    if (data.MinQty.HasValue)
                                        revision.U_MinStock = data.MinQty.Value;
                                    if (data.MaxQty.HasValue)
                                        revision.U_MaxStock = data.MaxQty.Value;
                                    if (data.ReqQty.HasValue)
                                        revision.U_ReqStock = data.ReqQty.Value;
                                }

                                // As in CreateItemDetails, warehouse entries are matched to
                                // inventory lines by warehouse code and must carry all three
                                // quantities.
                                foreach (var stock in data.WhsElems)
                                {
                                    foreach (var lineRev in itemDetails.InventoryLines)
                                    {
                                        if (lineRev.U_WhsCode == stock.Key)
                                        {
                                            lineRev.U_MinStock = stock.Value.MinQty.Value;
                                            lineRev.U_MaxStock = stock.Value.MaxQty.Value;
                                            lineRev.U_ReqStock = stock.Value.ReqQty.Value;
                                        }
                                    }
                                }

                                if (itemDetails.Update() != 0)
                                {
                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {

                // Removes both entries, so that neither is left for the next save on the form.
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formId))
                {
                    ItemMasterDataForm.ItemPlaningDataStatus.Remove(formId);
                }
                if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(formId))
                {
                    ItemMasterDataForm.ItemInventoryDataStatus.Remove(formId);
                }
            }
        }

        /// <summary>
        /// Loads the item's details and saves them with IsUpdateBySQLProcedure set to true. Items
        /// without details are skipped; errors and the Update result are ignored.
        /// </summary>
        private void UpdateInventoryLines(string currentItemCode)
        {
            try
            {
                IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                itemDetails.GetByItemCode(currentItemCode);
                if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                {
                    (itemDetails as CylaLia.ProcessForce.API.Documents.ItemDetails.ItemDetails).IsUpdateBySQLProcedure = true;
                    itemDetails.Update();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks an item delete before it is saved and deletes the item details. Any exception,
        /// including the one thrown for a missing baseline, refuses the delete with its message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                string itemCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                if (!string.IsNullOrEmpty(itemCode))
                {
                    costingItemCode = itemCode;
                }
                // The delete is allowed only when the form has a non-empty baseline code;
                // otherwise it goes to the throw below.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) && !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                {

                    // Without branches, the item is compared with the single configured MRP
                    // component item. With branches, each branch's default component is checked
                    // instead.
                    if (!MrpTools.AreBranchesEnabled(string.Empty))
                    {
                        if (CylaLia.ProcessForce.API.Configuration.GeneralSettings.MrpProductionOrderComponent == ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID])
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DefaultCoproductComponentInfo"));
                            return;
                        }
                    }
                    else
                    {
                        // Uses the code read from the data source rather than the baseline. A
                        // non-empty result is the name of a branch that uses the item.
                        string branchName = IsItemUsedAsComponentInBranches(itemCode);
                        if(!string.IsNullOrEmpty(branchName))
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DefaultCoproductComponentInfoBranch", branchName));
                            return;
                        }
                    }

                    // An item still used by bills of materials or manufacturing orders cannot be
                    // deleted.
                    if (CheckBillOfMaterialsAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_BillOfMaterialsAreAssignedInfo"));
                        return;
                    }

                    if (CheckManufacturingOrderAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_ManufacturingOrdersAreAssignedInfo"));
                        return;
                    }

                    // The details are deleted in the before event, ahead of the item itself. A
                    // failed delete refuses the item delete.
                    var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    itemDetails.GetByItemCode(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);
                    if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                    {
                        if (itemDetails.Delete() != 0)
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotDeleteItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                        }
                    }
                }
                else
                {
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_IMD_InvalidItemCodeValue"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotDeleteItemException", ex.Message));
            }
        }

        /// <summary>
        /// Returns the BPLName of the first OBPL row whose U_DefaultComp equals the item code, or
        /// an empty string when there is none.
        /// </summary>
        private string IsItemUsedAsComponentInBranches(string itemCode)
        {
            var qManager = new QueryManager();
            qManager.SimpleTableName = "OBPL";
            qManager.SetSimpleResultFields("BPLName");
            qManager.SetSimpleWhereFields("U_DefaultComp");

            using (CTRecordset result1 = qManager.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                if (result1.RecordCount == 0)
                {
                    return "";
                }
                else
                {
                    return result1.Fields.Item("BPLName").Value.ToString();
                }
            }
        }

        /// <summary>
        /// Clears the source item code after a successful delete. The baseline is emptied whether
        /// or not the delete succeeded.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
            }
            var form = businessObjectInfo.CurrentForm;
            if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
            {
                ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = string.Empty;
            }
        }

        /// <summary>
        /// Records the loaded item as the form's baseline code in ItemMasterDataForm.ItemCodes. The
        /// update and delete handlers compare against it. Errors in either step are dropped.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;

            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
            }
            catch (Exception)
            {
            }
            try
            {
                // The entry is added for a new form UID and overwritten for one that already has
                // an entry.
                if (oForm.TypeEx == "150")
                {
                    string newItemCode = oForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                    if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                    {
                        ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = newItemCode;
                    }
                    else
                    {
                        ItemMasterDataForm.ItemCodes.Add(businessObjectInfo.FormUID, newItemCode);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Limits the handler to forms whose FormTypeEx is "150".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "150";
        }

        /// <summary>
        /// True when the item group change query returns at least one row for the item.
        /// </summary>
        private bool DetectItemGroupCodeChange(string itemCode)
        {
            using (var recordset = new ItemDetailsBaseQuerties().DetectItemGroupChange(string.Empty, itemCode))
            {
                return recordset.RecordCount != 0;
            }
        }

        /// <summary>
        /// Revaluates item costing for each warehouse of a standard-valuated item, then resets the
        /// form's cost update status. It returns early, without resetting, when the code or
        /// valuation method is empty or when the form has no cost status entry.
        /// </summary>
        private void Revaluate(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);

            string currentItemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
            string currentEvalSystem = form.DataSources.DBDataSources.Item("OITM").GetValue("EvalSystem", 0).TrimEnd();

            if(string.IsNullOrEmpty(currentItemCode) || string.IsNullOrEmpty(currentEvalSystem))
            {
                return;
            }

            if(ItemMasterDataForm.ItemCostStatus == null)
            {
                return;
            }

            if(!ItemMasterDataForm.ItemCostStatus.ContainsKey(formUid))
            {
                return;
            }


            // Only valuation method "S" is revaluated. Other methods go straight to the status
            // reset.
            if (currentEvalSystem == "S")
            {
                string itemRevisionNumber = CostingTools.GetCostingDefaultItemRevision(string.Empty, currentItemCode);
                // The costing version is always "000", used with the item's costing default
                // revision.
                string costingVersion = "000";

                foreach (var el in GetWarehousesWithCosts(form))
                {
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;

                    if (itemCosting.Get(currentItemCode, itemRevisionNumber, costingVersion))
                    {
                        // Each tuple holds the warehouse code first and the average price second,
                        // and they are passed to Revaluate in the order price, then warehouse. A
                        // record that fails to load is skipped.
                        itemCosting.Revaluate(el.Item2, el.Item1);

                        if (itemCosting.Update() != 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", currentItemCode, itemRevisionNumber, costingVersion);
                        }
                    }
                }
            }

            // Reached for every valuation method once the early checks pass, so the form starts
            // over with a new empty status.
            ItemMasterDataForm.ItemCostStatus[formUid] = new ItemCostUpdateStatus();
        }

        /// <summary>
        /// Reads the OITW rows loaded on the form into pairs of warehouse code and average price.
        /// Rows with an empty warehouse code are skipped, and a price that does not parse becomes
        /// 0. Example: rows ("01", "12.5") and ("", "3") give one pair, ("01", 12.5).
        /// </summary>
        private List<Tuple<string, double>> GetWarehousesWithCosts(SAPbouiCOM.Form form)
        {
            var oitw = form.DataSources.DBDataSources.Item("OITW");

            List<Tuple<string, double>> warehouses = new List<Tuple<string, double>>();

            for (int i = 0; i < oitw.Size; i++)
            {
                string WhsCode = oitw.GetValue("WhsCode", i).TrimEnd();
                double AvgPrice = 0;
                double.TryParse(oitw.GetValue("AvgPrice", i), NumberStyles.Float, CultureInfo.InvariantCulture, out AvgPrice);
                if (!string.IsNullOrEmpty(WhsCode))
                {
                    warehouses.Add(new Tuple<string, double>(WhsCode, AvgPrice));
                }
            }

            return warehouses;
        }

        private List<string> GetItemAvailableLocationCodes(string itemCode)
        {
            List<string> result = new List<string>();

            var qManager = new QueryManager();
            qManager.SimpleTableName = "@DORBEFEN_OIUL";
            qManager.SetSimpleResultFields("Code");
            qManager.SetSimpleWhereFields("U_ItemCode");

            using (CTRecordset rset = qManager.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                int length = rset.RecordCount;

                for (int i = 0; i < length; i++)
                {
                    result.Add(rset.Fields.Item("Code").Value);
                    rset.MoveNext();
                }
            }
           return result;
        }

        private List<string> GetItemLocationCodes(string itemCode)
        {
            List<string> result = new List<string>();

            var qManager = new QueryManager();
            qManager.SimpleTableName = "@DORBEFEN_OITL";
            qManager.SetSimpleResultFields("Code");
            qManager.SetSimpleWhereFields("U_ItemCode");

            using (CTRecordset rset = qManager.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                int length = rset.RecordCount;

                for (int i = 0; i < length; i++)
                {
                    result.Add(rset.Fields.Item("Code").Value);
                    rset.MoveNext();
                }
            }
            return result;
        }

        /// <summary>
        /// True when the query finds at least one bill of materials that uses the item. The
        /// recordset is cleaned up in finally, after the return value has been chosen.
        /// </summary>
        private bool CheckBillOfMaterialsAssignments(string itemCode)
        {
            var query = new ItemDetailsBaseQuerties();
            CTRecordset cusr = query.GetListOfBillOfMaterialsWhereItemIsUsed(string.Empty, itemCode);

            try
            {
                if (cusr.RecordCount > 0)
                {
                    return true;
                }

                return false;
            }
            finally
            {
                cusr.CleanMemory();
            }
        }

        /// <summary>
        /// True when the query finds at least one manufacturing order that uses the item. The
        /// recordset is cleaned up in the same way.
        /// </summary>
        private bool CheckManufacturingOrderAssignments(string itemCode)
        {
            var query = new ItemDetailsBaseQuerties();
            CTRecordset cusr = query.GetListOfManufacturingOrderWhereItemIsUsed(string.Empty, itemCode);

            try
            {
                if (cusr.RecordCount > 0)
                {
                    return true;
                }

                return false;
            }
            finally
            {
                cusr.CleanMemory();
            }
        }

        /// <summary>
        /// Static, so a single value is shared by all forms and instances. It is written in
        /// OnFormDataUpdateBefore, read and cleared in OnFormDataUpdateAfter.
        /// </summary>
        private static string _UpdateItemCode = "";

        /// <summary>
        /// Keyed by form UID and holding the item code before and after a rename. The pair is
        /// filled in OnFormDataUpdateBefore and consumed and removed in OnFormDataUpdateAfter.
        /// </summary>
        public static Dictionary<string, string> ItemCostingSynchronizationOldItemCodes = new Dictionary<string, string>(1);
        public static Dictionary<string, string> ItemCostingSynchronizationNewItemCodes = new Dictionary<string, string>(1);

        /// <summary>
        /// True when the item is a branch's default component (when OADM MltpBrnchs is "Y") or the
        /// general MRP production order component (otherwise). With branches and no OBPL rows, the
        /// result is false.
        /// </summary>
        private bool CheckMrpDumbItemCode(string itemCode)
        {
            if(QueryManager.ExecuteSimpleQuery<string>(
                string.Empty,
                "OADM",
                "MltpBrnchs").ToString() == "Y")
            {
                var qManager = new QueryManager();
                qManager.SimpleTableName = "OBPL";
                qManager.SetSimpleResultFields("U_DefaultComp");

                using (CTRecordset result1 = qManager.ExecuteSimpleParameters(string.Empty))
                {
                    var c = result1.RecordCount;
                    if(c == 0)
                    {
                        return false;
                    }

                    // Rows are scanned in order and the first match returns. Example: branch
                    // defaults "X" and "Y" with item "Y" match on the second row.
                    for (int i=0;i<c; i++)
                    {
                        var bpl_mpc_item = result1.Fields.Item("U_DefaultComp").Value.ToString();

                        if(bpl_mpc_item == itemCode)
                        {
                            return true;
                        }

                        result1.MoveNext();
                    }
                }
            }
            else
            {
                if (CylaLia.ProcessForce.API.Configuration.GeneralSettings.MrpProductionOrderComponent == itemCode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the item is not an inventory, sales, purchase or asset item and its
        /// valuation method is "S". Example: InvntItem "Y" gives false, and OnFormDataUpdateBefore
        /// then refuses an update of the MRP component item.
        /// </summary>
        private bool CheckDumbItemData(SAPbouiCOM.Form form)
        {
            var dss = form.DataSources;
            var dbds = dss.DBDataSources;
            var dsOitm = dbds.Item("OITM");

            try
            {
                if (dsOitm.GetValue("InvntItem", 0).Trim() == "N"
                && dsOitm.GetValue("SellItem", 0).Trim() == "N"
                && dsOitm.GetValue("PrchseItem", 0).Trim() == "N"
                && dsOitm.GetValue("AssetItem", 0).Trim() == "N"
                && dsOitm.GetValue("EvalSystem", 0).Trim() == "S")
                {
                    return true;
                }

                return false;
            }
            finally
            {
                // Releases the COM wrappers for the OITM data source and its parent collections
                // after the result is computed.
                Memory.ReleaseComObject(dsOitm, dbds, dss);
            }
        }

        private string costingItemCode;

        private void Synchronize()
        {
        }
    }
}
