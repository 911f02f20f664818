/*
 * Keeps the add-on's item-details, preferred-vendor, bill-of-materials and costing records in step
 * with the item master form whose type matches "150". Each data event reads the OITM data source
 * on the form. Per-form dictionaries on ItemMasterDataForm (item codes, planning, inventory and
 * cost status) link the steps: load records the item code, update-before compares against it and
 * may block the save or stage an old/new code pair, and update-after uses and then removes the
 * staged entries. Add-after creates or clones the item-details record, and delete-before removes
 * it once no bill of materials or manufacturing order uses the item. Errors mostly become a
 * cancelled event with a translated message, or are swallowed so the rest of the handler still
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    /// <summary>
    /// The attribute and HandleEvent both filter on the same form type string, so only events of
    /// that form reach these handlers.
    /// </summary>
    [EnableEvent("150")]
	class ItemMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Holds the last non-empty item code seen in the add, update-before or delete-before
        /// handlers; the constructor starts it as an empty string.
        /// </summary>
        private string costingItemCode;

        /// <summary>
        /// Item code captured in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter for the
        /// item group check. It is static, so it is shared by every form, and the after handler
        /// resets it to empty in a finally block.
        /// </summary>
        private static string _UpdateItemCode = "";

        /// <summary>
        /// Maps a form UID to the item code the record had before a rename. It is filled in
        /// OnFormDataUpdateBefore only when the code changes, and removed in OnFormDataUpdateAfter
        /// whether or not costing synchronization ran.
        /// </summary>
        public static Dictionary<string, string> ItemCostingSynchronizationOldItemCodes = new Dictionary<string, string>(1);

        /// <summary>
        /// Counterpart of the old-code map, holding the new item code per form UID;
        /// OnFormDataUpdateAfter needs both entries before it synchronizes costing, then removes
        /// both.
        /// </summary>
        public static Dictionary<string, string> ItemCostingSynchronizationNewItemCodes = new Dictionary<string, string>(1);

        /// <summary>
        /// When false, the next update-after with a non-empty item code skips refreshing
        /// bill-of-materials descriptions and sets the flag back to true, so clearing it suppresses
        /// exactly one refresh.
        /// </summary>
        public static bool CanUpdateBillOfMaterialDescription = true;

        public ItemMasterDataDataEventHandler() => this.costingItemCode = "";

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Creates the add-on's item-details record for a newly added item. The user data source
        /// "CCtemCode" may name another item. When it does, and that item's EvalSystem, ManBtchNum
        /// and ManSerNum match the new item's, that item's record is cloned under the new code;
        /// otherwise a fresh record with one default revision is built. A failed add cancels the
        /// event through SetBubbleEvent, and exceptions are logged and shown with the new item code
        /// on the status bar.
        /// </summary>
        void CreateItemDetails(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Source item code held in the form's user data source; an empty value means there is
            // nothing to copy from.
            string itemCode = form.DataSources.UserDataSources.Item("CCtemCode").Value.Trim();
            string usedItemCode = "";
            try
            {
                SAPbouiCOM.DBDataSource ds = form.DataSources.DBDataSources.Item("OITM");
                // Only TrimEnd is applied, so any leading spaces stay part of the key used for
                // every later lookup.
                string code = ds.GetValue("ItemCode", 0).TrimEnd();
                // Copied before anything that can throw, so the catch block can name the item in
                // its status message.
                usedItemCode = code;
                string evalSystem = ds.GetValue("EvalSystem", 0).TrimEnd();
                string manBtchNum = ds.GetValue("ManBtchNum", 0).Trim();
                string manSerNum = ds.GetValue("ManSerNum", 0).Trim();
                string usedEvalSystem = string.Empty;
                string usedManBtchNum = string.Empty;
                string usedManSerNum = string.Empty;

                // Reads the source item's three settings from OITM. With no source code they stay
                // empty, and the comparison below takes the fresh-record path.
                if (string.IsNullOrEmpty(itemCode) == false)
                {
                    var simpleQM = new QueryManager() { SimpleTableName = "OITM" };
                    simpleQM.SetSimpleResultFields("EvalSystem", "ManBtchNum", "ManSerNum");
                    simpleQM.SetSimpleWhereFields("ItemCode");
                    using (CTRecordset rs = simpleQM.ExecuteSimpleParameters(string.Empty, itemCode))
                    {
                        usedEvalSystem = rs.Fields.Item("EvalSystem").Value;
                        usedManBtchNum = rs.Fields.Item("ManBtchNum").Value;
                        usedManSerNum = rs.Fields.Item("ManSerNum").Value;
                    }
                }

                if (string.IsNullOrEmpty(code) == false)
                    this.costingItemCode = code;

                // Example: if "CCtemCode" names an item with EvalSystem "A" while the new item has
                // "S", the settings differ and a fresh record is built instead of a clone. An
                // empty source code also lands here.
                if (string.IsNullOrEmpty(itemCode) || evalSystem.Equals((string)usedEvalSystem) == false || manBtchNum.Equals((string)usedManBtchNum) == false || manSerNum.Equals((string)usedManSerNum) == false)
                {
                    var itemDetails = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemDetails)
                        as IItemDetails;

                    // A record that already exists for the new code is left untouched; only a
                    // missing one is created.
                    if (!itemDetails.GetByItemCode(code))
                    {
                        // The default revision's code and name come from the configuration table,
                        // read with no where fields.
                        var qm = new QueryManager { SimpleTableName = "@DORBEFEN_CONFIG" };
                        qm.SetSimpleResultFields("U_RevCode", "U_RevName");
                        using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
                        {
                            itemDetails.U_ItemCode = code;
                            itemDetails.Revisions.U_Code = rs.Fields.Item("U_RevCode").Value;
                            itemDetails.Revisions.U_Description = rs.Fields.Item("U_RevName").Value;
                            // The new revision is marked default, active, and the default for MRP
                            // and for costing, since it is the record's only revision.
                            itemDetails.Revisions.U_Default = API.Enumerators.YesNoType.Yes;
                            itemDetails.Revisions.U_Status = API.Documents.ItemDetails.RevisionStatus.Active;
                            itemDetails.Revisions.U_IsMrpDefault = API.Enumerators.YesNoType.Yes;
                            itemDetails.Revisions.U_IsCostingDefault = API.Enumerators.YesNoType.Yes;
                            // Planning fields are copied from the OITM data source as they stand
                            // on the form when the item is added.
                            itemDetails.Revisions.U_PlanningMethod = ds.GetValue("PlaningSys", 0).Trim();
                            itemDetails.Revisions.U_ProcurementMethod = ds.GetValue("PrcrmntMtd", 0).Trim();
                            itemDetails.Revisions.U_ComponentWH = ds.GetValue("CompoWH", 0).Trim();
                            itemDetails.Revisions.U_ILeadTime = ds.GetValue("U_ILeadTime", 0).Trim();
                            int intValue = 0;
                            double doubleValue = 0;
                            int leadTimeInt = 0;
                            int toleranceDaysInt = 0;
                            double minOrderQtyDouble = 0;
                            double maxOrderQtyDouble = 0;
                            // Each planning field is copied only when it parses. A blank or
                            // non-numeric value leaves the revision's own default in place.
                            if (int.TryParse(ds.GetValue("OrdrIntrvl", 0).Trim(), out intValue))
                                itemDetails.Revisions.U_OrderInterval = intValue;
                            // Decimals are parsed with the invariant culture and
                            // NumberStyles.Float. "12.5" gives 12.5, while "12,5" fails because
                            // that style allows no comma, and the revision value stays unchanged.
                            if (double.TryParse(ds.GetValue("OrdrMulti", 0).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                                itemDetails.Revisions.U_OrderMultiple = doubleValue;
                            if (int.TryParse(ds.GetValue("LeadTime", 0).Trim(), out leadTimeInt))
                                itemDetails.Revisions.U_LeadTime = leadTimeInt;
                            if (int.TryParse(ds.GetValue("ToleranDay", 0).Trim(), out toleranceDaysInt))
                                itemDetails.Revisions.U_ToleranceDays = toleranceDaysInt;
                            if (double.TryParse(ds.GetValue("MinOrdrQty", 0).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out minOrderQtyDouble))
								itemDetails.Revisions.U_MinOrderQty = minOrderQtyDouble;
							if (double.TryParse(ds.GetValue("U_MaxOrdrQty", 0).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out maxOrderQtyDouble))
								itemDetails.Revisions.U_MaxOrderQty = maxOrderQtyDouble;
                            // Inventory settings the form collected under this form UID are
                            // applied to the new record. The entry is removed afterwards so
                            // update-after cannot apply it a second time.
                            if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(form.UniqueID))
                            {
                                InventoryDataUpdateStatus status = ItemMasterDataForm.ItemInventoryDataStatus[form.UniqueID];
                                if (status != null)
                                {
                                    // Item-level stock values are written to every revision, each
                                    // one only when the status holds a value for it.
                                    foreach (IItemDetailsRevisions rev in itemDetails.Revisions)
                                    {
                                        if (status.IsManagedByWhs.HasValue == true)
                                            rev.U_ManagInvByWhs = status.IsManagedByWhs.Value == true ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                                        if (status.MinQty.HasValue == true)
                                            rev.U_MinStock = status.MinQty.Value;
                                        if (status.MaxQty.HasValue == true)
                                            rev.U_MaxStock = status.MaxQty.Value;
                                        if (status.ReqQty.HasValue == true)
                                            rev.U_ReqStock = status.ReqQty.Value;
                                    }
                                    // Warehouse-level values go to the inventory line whose
                                    // warehouse code equals the dictionary key; warehouses with no
                                    // matching line are ignored.
                                    foreach (System.Collections.Generic.KeyValuePair<string, MinMaxReqElem> pair in status.WhsElems)
                                    {
                                        foreach (IItemDetailsInventoryLines line in itemDetails.InventoryLines)
                                        {
                                            if (line.U_WhsCode == pair.Key)
                                            {
                                                line.U_MinStock = pair.Value.MinQty.Value;
                                                line.U_MaxStock = pair.Value.MaxQty.Value;
                                                line.U_ReqStock = pair.Value.ReqQty.Value;
                                            }
                                        }
                                    }
                                }
                                ItemMasterDataForm.ItemInventoryDataStatus.Remove(form.UniqueID);
                            }

                            // A non-zero result from Add cancels the event with a translated error
                            // that names the item.
                            if (itemDetails.Add() != 0)
                                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsError", code));
                        }
                    }
                }
                else
                {
                    // Clone path: the source item's record is loaded, cloned, re-keyed to the new
                    // code and added as a new record. If the source item has no record, nothing is
                    // created here.
                    var itemDetails = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemDetails)
                        as IItemDetails;

                    if (itemDetails.GetByItemCode((string)itemCode))
                    {
                        (itemDetails as API.Core.UDOBean).Clone();

                        itemDetails.U_ItemCode = code;

                        // The configuration flag U_DsbCpRv is compared with "Y", ignoring case.
                        // When it is set, the cloned revisions are replaced by the single default
                        // revision from configuration.
                        if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DsbCpRv").Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                        {
                            int revBeansCount = itemDetails.Revisions.Count;
                            // The count is taken first because it shrinks during the loop.
                            // Deleting at position 0 that many times empties the collection, since
                            // each removal shifts the rest forward: with 3 revisions the loop
                            // deletes three times and leaves none.
                            for (int i = 0; i < revBeansCount; i++)
                            {
                                itemDetails.Revisions.DelRowAtPos(0);
                            }
                            // Unlike the fresh-record path, only the revision identity and default
                            // flags are set here; planning fields are not copied from the form.
                            var qm = new QueryManager { SimpleTableName = "@DORBEFEN_CONFIG" };
                            qm.SetSimpleResultFields("U_RevCode", "U_RevName");
                            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
                            {
                                itemDetails.U_ItemCode = code;
                                itemDetails.Revisions.U_Code = rs.Fields.Item("U_RevCode").Value;
                                itemDetails.Revisions.U_Description = rs.Fields.Item("U_RevName").Value;
                                itemDetails.Revisions.U_Default = API.Enumerators.YesNoType.Yes;
                                itemDetails.Revisions.U_Status = API.Documents.ItemDetails.RevisionStatus.Active;
                                itemDetails.Revisions.U_IsMrpDefault = API.Enumerators.YesNoType.Yes;
                                itemDetails.Revisions.U_IsCostingDefault = API.Enumerators.YesNoType.Yes;
                            }
                        }

                        if (itemDetails.Add() != 0)
                            this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsError", code));
                    }
                }
            }
            catch (Exception Ex)
            {
                // The exception is registered and displayed, and the status bar also names the new
                // item code that failed.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsException", Ex.Message), true, Ex);
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsItemCode", usedItemCode), SAPbouiCOM.BoMessageTime.bmt_Medium, false);
            }
        }

        /// <summary>
        /// Runs after SAP adds the item. On success it builds the item-details record, clears the
        /// source-code field so the next add starts empty, and recomputes fixed and variable
        /// costing values. Whatever the outcome, the form's remembered item code is set to empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                this.CreateItemDetails(businessObjectInfo);

                // Cleared only after CreateItemDetails has read it.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;

                this.Synchronize();
                this.UpdateFixedAndVariableValues(businessObjectInfo);
            }

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = string.Empty;
        }

        /// <summary>
        /// Runs two stored queries that recompute fixed and variable values, first on item costing
        /// details and then on rolled costs, for the item on the form. An empty code returns at
        /// once, and a failure in the first query skips the second. The finally block releases the
        /// data source objects and the form's COM reference, from inner to outer.
        /// </summary>
        private void UpdateFixedAndVariableValues(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = dataSource.DBDataSources;
            SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("OITM");
            try
            {
                string itemCode = dbDataSource.GetValue("ItemCode", 0).TrimEnd();

                if (string.IsNullOrEmpty(itemCode))
                    return;

                try
                {
                    // The recordset is disposed at once; only the query's side effect matters
                    // here.
                    using (CTRecordset recordSet = new CylaLia.ProcessForce.API.Queries.SystemQueries.BaseSystemQueries().UpdateItemCostingDetailsFixedAndVariableValues(String.Empty, itemCode)) { }
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    using (CTRecordset recordSet = new CylaLia.ProcessForce.API.Queries.SystemQueries.BaseSystemQueries().UpdateItemRolledCostsFixedAndVariableValues(String.Empty, itemCode)) { }
                }
                catch (Exception)
                {
                    return;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        private string GetItemCostingCode(string itemCode, string revCode, string costCategory)
        {
            try
            {
                QueryManager itemCostingCodeQueryManager = new QueryManager()
                {
                    SimpleTableName = "@DORBEFEN_OITC"
                };
                itemCostingCodeQueryManager.SetSimpleResultFields("Code");
                itemCostingCodeQueryManager.SetSimpleWhereFields("U_ItemCode", "U_RevCode", "U_CostCategoryCode");
                using (CTRecordset rs = itemCostingCodeQueryManager.ExecuteSimpleParameters("", itemCode, revCode, costCategory))
                {
                    if (rs.RecordCount == 0)
                        return ("");
                    else
                        return (rs.Fields.Item("Code").Value);
                }
            }
            catch { return ("");}
        }

        private void Synchronize()
        {
        }

        /// <summary>
        /// Runs before SAP saves changes to an item and may cancel the save. The checks run in
        /// order: an existing bill of materials with non-inventory, non-phantom settings, then
        /// renaming or altering the MRP dumb item, then vendor and rename handling. The first check
        /// that fails cancels with a message and returns, and any exception also cancels with the
        /// exception text.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {   
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                string currentItemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                // Stored in the static field before any check can return, for the item group check
                // in OnFormDataUpdateAfter.
                _UpdateItemCode = currentItemCode;

                if (!string.IsNullOrEmpty(currentItemCode))
                    this.costingItemCode = currentItemCode;

                string inventoryItem = form.DataSources.DBDataSources.Item("OITM").GetValue("InvntItem", 0).TrimEnd();
                string phantom = form.DataSources.DBDataSources.Item("OITM").GetValue("Phantom", 0).TrimEnd();

                // An item with a row in @DORBEFEN_OBOM cannot be saved with both InvntItem and
                // Phantom set to "N".
                if (CheckBillOfMaterialsHeaderAssignment(currentItemCode) && inventoryItem == "N" && phantom == "N")
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataNonPhantomAndNonStockWhileBomExists"));
                    return;
                }

                // The code the form had when loaded, or an empty string when the form has no
                // entry.
                string usedItemCode = ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) ? ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] : "";


                // Renaming away from the dumb item code is refused: the loaded code matches it and
                // the new code differs.
                if(!string.IsNullOrEmpty(currentItemCode) && !string.IsNullOrEmpty(usedItemCode) && currentItemCode != usedItemCode && this.CheckMrpDumbItemCode(usedItemCode))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged1"));
                    return;
                }

                // The dumb item itself may only be saved while CheckDumbItemData still holds for
                // the values on the form.
                if (!string.IsNullOrEmpty(currentItemCode) && this.CheckMrpDumbItemCode(currentItemCode) && !this.CheckDumbItemData(form))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged1"));
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged2");
                    return;
                }

                // Makes the item's CardCode vendor the default preferred vendor when it is not one
                // already. Any failure here is swallowed, so it never blocks the save.
                try
                {
                    string vendorCode = form.DataSources.DBDataSources.Item("OITM").GetValue("CardCode", 0).TrimEnd();
                    if (!string.IsNullOrEmpty(currentItemCode) && !string.IsNullOrEmpty(vendorCode))
                    {
                        CylaLia.ProcessForce.API.Queries.MRP.MRPBaseQueries dal = new CylaLia.ProcessForce.API.Queries.MRP.MRPBaseQueries();
                        if (!dal.IsVendorTheDefaultPreferredVendor(string.Empty, currentItemCode, vendorCode))
                        {
                            // An empty id means no preferred-vendors document exists for the item
                            // yet, so one is created; otherwise the existing document is loaded
                            // and extended.
                            string prefId = this.GetPreferredVendorsId(currentItemCode);
                            if (string.IsNullOrEmpty(prefId))
                            {
                                IPreferredVendors prefVendorsDoc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PreferredVendors) as IPreferredVendors;
                                prefVendorsDoc.U_ItemCode = currentItemCode;
                                prefVendorsDoc.Rows.SetCurrentLine(prefVendorsDoc.Rows.Count -1);
                                DateTime dt = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("");
                                // The new row runs from the company date to December 31 of the
                                // same year, with 0 percent and not marked default.
                                // SetDefaultVendor is then called for this vendor before the
                                // document is saved.
                                DateTime endDate = new DateTime(dt.Year, 12, 31);
                                prefVendorsDoc.Rows.U_ItemCode = prefVendorsDoc.U_ItemCode;
                                prefVendorsDoc.Rows.U_VendorCode = vendorCode;
                                prefVendorsDoc.Rows.U_IsDefault = API.Enumerators.YesNoType.No;
                                prefVendorsDoc.Rows.U_Percentage = 0;
                                prefVendorsDoc.Rows.U_StartDate = dt;
                                prefVendorsDoc.Rows.U_EndDate = endDate;
                                prefVendorsDoc.Rows.Add();
                                prefVendorsDoc.SetDefaultVendor(vendorCode);
                                prefVendorsDoc.Add();
                            }
                            else
                            {
                                IPreferredVendors prefVendorsDoc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PreferredVendors) as IPreferredVendors;
                                // Only a successful GetByKey, which returns 0, leads to the
                                // update; otherwise nothing is changed.
                                if (prefVendorsDoc.GetByKey(prefId) == 0)
                                {
                                    prefVendorsDoc.Rows.SetCurrentLine(prefVendorsDoc.Rows.Count - 1);
                                    DateTime dt = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("");
                                    DateTime endDate = new DateTime(dt.Year, 12, 31);
                                    prefVendorsDoc.Rows.U_ItemCode = prefVendorsDoc.U_ItemCode;
                                    prefVendorsDoc.Rows.U_VendorCode = vendorCode;
                                    prefVendorsDoc.Rows.U_IsDefault = API.Enumerators.YesNoType.No;
                                    prefVendorsDoc.Rows.U_Percentage = 0;
                                    prefVendorsDoc.Rows.U_StartDate = dt;
                                    prefVendorsDoc.Rows.U_EndDate = endDate;
                                    prefVendorsDoc.Rows.Add();
                                    prefVendorsDoc.SetDefaultVendor(vendorCode);
                                    // Period percentage validation is switched off before Update
                                    // for the document that now holds the appended 0 percent row.
                                    prefVendorsDoc.ValidatePeriodsPercentage = false;
                                    prefVendorsDoc.Update();
                                }
                            }
                        }
                    }
                }
                catch { }

                // The rename branch needs a remembered code for the form. With no entry, or an
                // empty one, the save goes on without item-details changes.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) && !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                {
                    string code = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();

                    if (!string.IsNullOrEmpty(code))
                    {
                        // A code on the form that differs from the loaded code means the item is
                        // being renamed. The rename is refused while any bill of materials or
                        // manufacturing order uses the old code.
                        if (ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] != code)
                        {
                            if (CheckBillOfMaterialsAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                            {
                                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataUpdate_BillOfMaterialsAreAssignedInfo"));
                                return;
                            }

                            if (CheckManufacturingOrderAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                            {
                                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataUpdate_ManufacturingOrdersAreAssignedInfo"));
                                return;
                            }

                            // Stages the old and new codes per form UID for OnFormDataUpdateAfter,
                            // overwriting any pair left from an earlier save on the same form.
                            // Errors here are swallowed.
                            try
                            {
                                //Dictionary for Item Cost Synchronization
                                string formId = form.UniqueID;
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
                                    ItemCostingSynchronizationNewItemCodes[formId] = code;
                                }
                                else
                                {
                                    ItemCostingSynchronizationNewItemCodes.Add(formId, code);
                                }
                            }
                            catch { }

                            // Re-keys the existing item-details record to the new code, calling
                            // MarkIntentionalItemCodeChange before Update. A missing record, shown
                            // by an empty U_ItemCode after the load, is skipped.
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetails.GetByItemCode(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);
                            if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                            {
                                itemDetails.U_ItemCode = code;
                                itemDetails.MarkIntentionalItemCodeChange();

                                if (itemDetails.Update() != 0)
                                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                            }
                        }

                        // Both status objects are asked to synchronize whenever a remembered code
                        // exists and the form has a code. OnFormDataUpdateAfter later acts on a
                        // status only when its SynchronizeData is true.
                        if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(businessObjectInfo.FormUID))
                            ItemMasterDataForm.ItemPlaningDataStatus[businessObjectInfo.FormUID].AskForSynchronization();

                        if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(businessObjectInfo.FormUID))
                            ItemMasterDataForm.ItemInventoryDataStatus[businessObjectInfo.FormUID].AskForSynchronization();
                    }
                }
                //else do not raise exception because of ItemDescriptionAllowUpdate filter
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemException", ex.Message));
            }
        }

        /// <summary>
        /// Returns the Code of the preferred-vendors row for the item, or an empty string for an
        /// empty item code or when there is no row.
        /// </summary>
        private string GetPreferredVendorsId(string itemCode)
        {
            if(string.IsNullOrEmpty(itemCode))
                return "";

            QueryManager preferredVendorsQueryManager = new QueryManager()
            {
                SimpleTableName = "@DORBEFEN_OPVR"
            };
            preferredVendorsQueryManager.SetSimpleResultFields("Code");
            preferredVendorsQueryManager.SetSimpleWhereFields("U_ItemCode");
            using (CTRecordset rs = preferredVendorsQueryManager.ExecuteSimpleParameters("", itemCode))
            {
                if (rs.RecordCount == 0)
                    return String.Empty;
                else
                    return (string)rs.Fields.Item("Code").Value;
            }
        }

        private bool CheckBillOfMaterialsHeaderAssignment(string itemCode)
        {
            if (String.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OBOM", "Code", "U_ItemCode", itemCode)))
                return false;
            return true;
        }

        /// <summary>
        /// Runs after SAP saves an item. Separate blocks run in order, each handling its own
        /// errors: store the saved code, refresh inventory lines and BOM descriptions, run costing
        /// synchronization for a rename, revaluate costs, offer item-group synchronization, and
        /// write staged planning and inventory data into the item-details record. Finally blocks
        /// remove the per-form staged entries, so they do not carry into the next save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            string currentItemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();

            try
            {
                // From here on ItemCodes holds the saved code, so the planning and inventory
                // blocks below load the record under its new code.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                    ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = currentItemCode;
            }
            catch (Exception ex)
            {
                // If updating the shared dictionary throws, the error is shown and the form is
                // closed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_CannotUpdateItemStaticCollection", ex.Message);
                form.Close();
            }

            if (!string.IsNullOrEmpty(currentItemCode))
            {
                // The inventory-line refresh is passed as a callback to
                // AEJobManager.ExecuteIfJobIsDisabled under the job name "RestoreItemDetailsJob".
                CylaLia.Core.AppEngine.Jobs.AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "RestoreItemDetailsJob", () => this.UpdateInventoryLines(currentItemCode), true);

                if (CanUpdateBillOfMaterialDescription)
                {
                    try
                    {
                        // The query returns a Code and an ItemName for each bill of materials to
                        // refresh. Each one is loaded and saved through the document API, and a
                        // failure on one is logged while the loop goes on to the next.
                        using (CTRecordset recordset = API.Queries.Query.SystemQueries.UpdateItemDescOnBOM(string.Empty, currentItemCode))
                        {
                            while (!recordset.EoF)
                            {
                                dynamic billOfMaterialCode = recordset.Fields.Item("Code").Value;
                                dynamic itemName = recordset.Fields.Item("ItemName").Value;

                                // entity cannot be updated through query manager due to long delays when compiling the index
                                try
                                {
                                    dynamic billOfMaterial = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.BillOfMaterial);
                                    billOfMaterial.GetByKey(billOfMaterialCode);
                                    billOfMaterial.U_Description = itemName;
                                    billOfMaterial.Update();
                                }
                                catch (Exception ex)
                                {
                                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(CylaLia.Core.Translations.Translation.GetTranslatedMessage("UpdateBOMDescriptionFailed", billOfMaterialCode, ex.Message), true, ex);
                                }

                                // MoveNext sits outside the inner try, so a failed document update
                                // still advances the recordset.
                                recordset.MoveNext();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // suppress
                    }
                }
                else
                    CanUpdateBillOfMaterialDescription = true;                     
            }

            //Dictionary for Item Cost Synchronization
            string formId = form.UniqueID;
            try
            {
                // Costing synchronization runs only when update-before staged both codes for this
                // form, and the synchronizer is given the old code.
                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(formId) && ItemCostingSynchronizationNewItemCodes.ContainsKey(formId))
                {
                    CylaLia.Core.AppEngine.Jobs.AEJobManager.ExecuteIfJobIsDisabled(String.Empty, "ProcessForce", "RestoreItemCostingEventBusJob",
                    () =>
                    {
                        CylaLia.ProcessForce.API.DynamicCosting.Synchronization.ItemCostingDbSynchronizer itemCostingDbSynchronizer =
                            new API.DynamicCosting.Synchronization.ItemCostingDbSynchronizer(string.Empty);
                        itemCostingDbSynchronizer.ItemCode = ItemCostingSynchronizationOldItemCodes[formId];
                        itemCostingDbSynchronizer.Execute();
                    }, true);
                }
            }
            catch { }
            finally
            {
                // The staged pair is removed whether synchronization ran, failed or was skipped.
                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(formId))
                    ItemCostingSynchronizationOldItemCodes.Remove(formId);
                if (ItemCostingSynchronizationNewItemCodes.ContainsKey(formId))
                    ItemCostingSynchronizationNewItemCodes.Remove(formId);
            }

            // Revaluate runs only when the save succeeded.
            if (businessObjectInfo.ActionSuccess)
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
                this.Synchronize();
                this.Revaluate(businessObjectInfo.FormUID);
            }

            try
            {
                // Any row that DetectItemGroupChange returns for the code saved in update-before
                // counts as an item group change. The message box has one button, so confirming
                // returns 1 and the group costing data is synchronized, with a status message for
                // either outcome.
                if (this.DetectItemGroupCodeChange(_UpdateItemCode) == true)
                {
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroupOnItemMasterDataChanged"), 1, "Ok", "", "") == 1)
                        if (!string.IsNullOrEmpty(_UpdateItemCode))
                        {
                            if (!new API.Documents.Costing.Synchronization.ItemGroupDataSynchronizer(String.Empty, _UpdateItemCode).Synchronize())
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemGroup_CostingDataUpdateFailure");
                            else
                                StatusBarTools.DisplayMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess");
                        }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Reset for the next save, also after an exception.
                _UpdateItemCode = "";
            }

            //Planing

            try
            {
                // Planning values staged for the form are written to every revision of the
                // item-details record, only when SynchronizeData is set and the remembered code is
                // not empty. Null strings and empty nullable values leave the revision value as it
                // is.
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formId))
                {
                    ItemPlaningDataUpdateStatus status = ItemMasterDataForm.ItemPlaningDataStatus[formId];
                    if (status.SynchronizeData == true)
                        if (ItemMasterDataForm.ItemCodes.ContainsKey(formId))
                        {
                            string itemCode = ItemMasterDataForm.ItemCodes[formId];
                            // Returning here leaves the method once the finally below has removed
                            // the planning status.
                            if (string.IsNullOrEmpty(itemCode))
                                return;
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetails.GetByItemCode(itemCode);
                            if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                            {
                                foreach (IItemDetailsRevisions rev in itemDetails.Revisions)
                                {
                                    if (status.PlaningMethod != null)
                                        rev.U_PlanningMethod = status.PlaningMethod;
                                    if (status.ProcurementMethod != null)
                                        rev.U_ProcurementMethod = status.ProcurementMethod;
                                    if (status.ComponentWhs != null)
                                        rev.U_ComponentWH = status.ComponentWhs;
                                    if(status.OrderInterval.HasValue)
                                        rev.U_OrderInterval = status.OrderInterval.Value;
                                    if (status.OrderMultiple.HasValue)
                                        rev.U_OrderMultiple = status.OrderMultiple.Value;
                                    if (status.LeadTime.HasValue)
                                        rev.U_LeadTime = status.LeadTime.Value;
                                    if (status.ToleranceDays.HasValue)
                                        rev.U_ToleranceDays = status.ToleranceDays.Value;
                                    if (status.InternalLeadTime != null)
                                        rev.U_ILeadTime = status.InternalLeadTime;
                                    if(status.MinimumOrderQuantity.HasValue)
                                        rev.U_MinOrderQty = status.MinimumOrderQuantity.Value;
                                    if (status.MaximumOrderQuantity.HasValue)
                                        rev.U_MaxOrderQty = status.MaximumOrderQuantity.Value;
                                    if(!string.IsNullOrEmpty(status.InternalLeadTimeScope))
                                        rev.U_ILeadTimeScope = status.InternalLeadTimeScope;
                                }

                                if (itemDetails.Update() != 0)
                                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                            }
                        }
                }
            }
            catch { }
            finally
            {
                // Removed even when nothing was written.
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formId))
                    ItemMasterDataForm.ItemPlaningDataStatus.Remove(formId);
            }

            //Inventory

            try
            {
                // Same pattern for inventory settings: item-level values go to every revision, and
                // warehouse values go to the inventory line with the same warehouse code.
                if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(formId))
                {
                    InventoryDataUpdateStatus status = ItemMasterDataForm.ItemInventoryDataStatus[formId];
                    if (status.SynchronizeData == true)
                        if (ItemMasterDataForm.ItemCodes.ContainsKey(formId))
                        {
                            string itemCode = ItemMasterDataForm.ItemCodes[formId];
                            if (string.IsNullOrEmpty(itemCode))
                                return;
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetails.GetByItemCode(itemCode);
                            if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                            {
                                foreach (IItemDetailsRevisions rev in itemDetails.Revisions)
                                {
                                    if (status.IsManagedByWhs.HasValue == true)
                                        rev.U_ManagInvByWhs = status.IsManagedByWhs.Value == true ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                                    if (status.MinQty.HasValue == true)
                                        rev.U_MinStock = status.MinQty.Value;
                                    if (status.MaxQty.HasValue == true)
                                        rev.U_MaxStock = status.MaxQty.Value;
                                    if (status.ReqQty.HasValue == true)
                                        rev.U_ReqStock = status.ReqQty.Value;
                                }
                                foreach(KeyValuePair<string, MinMaxReqElem> pair in status.WhsElems)
                                {
                                    foreach(IItemDetailsInventoryLines line in itemDetails.InventoryLines)
                                    {
                                        if(line.U_WhsCode == pair.Key)
                                        {
                                            line.U_MinStock = pair.Value.MinQty.Value;
                                            line.U_MaxStock = pair.Value.MaxQty.Value;
                                            line.U_ReqStock = pair.Value.ReqQty.Value;
                                        }
                                    }
                                }
                                if (itemDetails.Update() != 0)
                                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                            }
                        }
                }
            }
            catch { }
            finally
            {
                // Both staged status entries for the form are removed here, so the next save
                // starts without them.
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formId))
                    ItemMasterDataForm.ItemPlaningDataStatus.Remove(formId);
                if (ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(formId))
                    ItemMasterDataForm.ItemInventoryDataStatus.Remove(formId);
            }
        }

        /// <summary>
        /// Reloads the item-details record and saves it with IsUpdateBySQLProcedure set. A missing
        /// record is skipped and any exception is ignored.
        /// </summary>
        void UpdateInventoryLines(string currentItemCode)
        {

            try
            {
                API.Documents.ItemDetails.ItemDetails doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as API.Documents.ItemDetails.ItemDetails;
                doc.GetByItemCode(currentItemCode);
                if (!string.IsNullOrEmpty(doc.U_ItemCode))
                {
                    doc.IsUpdateBySQLProcedure = true;
                    doc.Update();
                }
            }
            catch (Exception)
            {
                
            }                     
        }   
        
        /// <summary>
        /// Runs before SAP deletes an item, and deletes the item-details record first. The delete
        /// is refused when the item is a branch's default component (with branches enabled) or
        /// equals GeneralSettings.MrpProductionOrderComponent (without), or when any bill of
        /// materials or manufacturing order uses it. A missing remembered code throws a translated
        /// exception, which the catch turns into a cancelled event.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                string itemCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                if (!string.IsNullOrEmpty(itemCode))
                    this.costingItemCode = itemCode;

                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) && !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                {
                    if (API.Tools.MRP.MrpTools.AreBranchesEnabled(""))
                    {
                        // The branch check uses the code read from the form here, while the later
                        // checks use the code remembered at load.
                        string resultBranchName = IsItemUsedAsComponentInBranches(itemCode);
                        if (!String.IsNullOrEmpty(resultBranchName))
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DefaultCoproductComponentInfoBranch", resultBranchName));
                            return;
                        }
                    }
                    else
                    {
                        if (API.Configuration.GeneralSettings.MrpProductionOrderComponent == ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID])
                        {
                            this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DefaultCoproductComponentInfo"));
                            return;
                        }
                    }

                    if (CheckBillOfMaterialsAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_BillOfMaterialsAreAssignedInfo"));
                        return;
                    }

                    if (CheckManufacturingOrderAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_ManufacturingOrdersAreAssignedInfo"));
                        return;
                    }

                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                    itemDetails.GetByItemCode(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);

                    // Only an existing record is deleted, and a non-zero result cancels the item
                    // delete with the item code in the message.
                    if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                        if (itemDetails.Delete() != 0)
                            this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotDeleteItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                }
                else
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_IMD_InvalidItemCodeValue"));
            }
            catch (Exception Ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotDeleteItemException", Ex.Message));
            }
        }

        /// <summary>
        /// Returns the BPLName of the first OBPL row whose U_DefaultComp equals the item code, or
        /// an empty string when none matches.
        /// </summary>
        private string IsItemUsedAsComponentInBranches(string itemCode)
        { 
            QueryManager basicConfigurationQueryManager = new QueryManager()
            {
                SimpleTableName = "OBPL"
            };
            basicConfigurationQueryManager.SetSimpleResultFields("BPLName");
            basicConfigurationQueryManager.SetSimpleWhereFields("U_DefaultComp");

            using (CTRecordset recordSet = basicConfigurationQueryManager.ExecuteSimpleParameters("", itemCode))
            {

                int resultRecordsCount = recordSet.RecordCount;
                if (resultRecordsCount == 0)
                {
                    return "";
                }
                else
                {
                    return (recordSet.Fields.Item("BPLName").Value).ToString();
                }
            }
        }

        /// <summary>
        /// After a successful delete the source-code field is cleared. The remembered code is
        /// emptied whenever the form has an entry, whatever the outcome.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
                this.Synchronize();
            }

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = string.Empty;
        }

        /// <summary>
        /// Clears the source-code field and records the loaded item code under the form UID. The
        /// update and delete handlers later compare against this code as the record's previous
        /// code. Both steps swallow their own errors.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
              businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
            }
            catch (Exception) { }

            try
            {
                if (form.TypeEx == "150")
                {
                    string itemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                    if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                        ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = itemCode;
                    else
                        ItemMasterDataForm.ItemCodes.Add(businessObjectInfo.FormUID, itemCode);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Accepts only events whose FormTypeEx is "150", matching the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = businessObjectInfo.FormTypeEx == "150"; 
            return result;
        }

        /// <summary>
        /// True when DetectItemGroupChange returns at least one row for the code. An empty code is
        /// passed to the query as it is.
        /// </summary>
        private bool DetectItemGroupCodeChange(string itemCode)
        {
            using (CTRecordset rs = new API.Queries.ItemDetails.ItemDetailsBaseQuerties().DetectItemGroupChange(String.Empty, itemCode))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Applies cost changes collected on the form to item costing. Nothing happens unless the
        /// form has an item code and an EvalSystem, and the cost-status map exists with an entry
        /// for the form. For EvalSystem "S", each warehouse marked IsChanged revaluates the costing
        /// document for the item's default costing revision and unit "000" with that warehouse's
        /// cost. The form's status is then replaced with a fresh one, so the same changes are not
        /// applied again.
        /// </summary>
        private void Revaluate(string formUid)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            string iCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
            string invMethod = form.DataSources.DBDataSources.Item("OITM").GetValue("EvalSystem", 0).TrimEnd();
            if (string.IsNullOrEmpty(iCode) || string.IsNullOrEmpty(invMethod)) 
                return;
            if (ItemMasterDataForm.ItemCostStatus == null) 
                return;
            if (!ItemMasterDataForm.ItemCostStatus.ContainsKey(formUid)) 
                return;

            if (invMethod == "S")
            {
                const string measureUnitCode = "000";
                string defaultRevision = API.Documents.Costing.CostingTools.GetCostingDefaultItemRevision(String.Empty, iCode);
            
                foreach(ItemWarehouseCostStatus itemWarehouseCostStatus in  ItemMasterDataForm.ItemCostStatus[formUid].WarehouseCostStatus)
                {
                    if (itemWarehouseCostStatus.IsChanged)
                    {
                        API.Documents.Costing.ItemCosting.IItemCosting itemCostingDocument = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemCosting) as API.Documents.Costing.ItemCosting.IItemCosting;
                        // Only a costing document found by Get is revaluated. A failed Update is
                        // shown on the status bar with the item, revision and unit.
                        if(itemCostingDocument.Get(iCode, defaultRevision, measureUnitCode))
                        {
                            itemCostingDocument.Revaluate(itemWarehouseCostStatus.Cost, itemWarehouseCostStatus.Warehouse);
                            if (itemCostingDocument.Update() != 0)
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", iCode, defaultRevision, measureUnitCode);
                        }  
                    }
                }          
            }

            // Reached for every EvalSystem value once the guards pass, so items that are not "S"
            // also get their status reset.
            ItemMasterDataForm.ItemCostStatus[formUid] = new ItemCostUpdateStatus();
        }

        private List<string> GetItemAvailableLocationCodes(string itemCode)
        {
            List<string> resultCodes = new List<string>();
            QueryManager itemAvailableLocations = new QueryManager()
            {
                SimpleTableName = "@DORBEFEN_OIUL"
            };
            itemAvailableLocations.SetSimpleResultFields("Code");
            itemAvailableLocations.SetSimpleWhereFields("U_ItemCode");
            using (CTRecordset rs = itemAvailableLocations.ExecuteSimpleParameters("", itemCode))
            {
                int resultRecordsCount = rs.RecordCount;
                for (int i = 0; i < resultRecordsCount; i++)
                {
                    resultCodes.Add(rs.Fields.Item("Code").Value);
                    rs.MoveNext();
                }
                return resultCodes;
            }
        }

        private List<string> GetItemLocationCodes(string itemCode)
        {
            List<string> resultCodes = new List<string>();
            QueryManager itemLocations = new QueryManager()
            {
                SimpleTableName = "@DORBEFEN_OITL"
            };
            itemLocations.SetSimpleResultFields("Code");
            itemLocations.SetSimpleWhereFields("U_ItemCode");
            using (CTRecordset rs = itemLocations.ExecuteSimpleParameters("", itemCode))
            {
                int resultRecordsCount = rs.RecordCount;
                for (int i = 0; i < resultRecordsCount; i++)
                {
                    resultCodes.Add(rs.Fields.Item("Code").Value);
                    rs.MoveNext();
                }
                return resultCodes;
            }
        }

        /// <summary>
        /// True when GetListOfBillOfMaterialsWhereItemIsUsed returns any row. CleanMemory runs in
        /// finally, so the recordset is released on both return paths.
        /// </summary>
        bool CheckBillOfMaterialsAssignments(string itemCode)
        {
            CTRecordset rs = new CylaLia.ProcessForce.API.Queries.ItemDetails.ItemDetailsBaseQuerties().GetListOfBillOfMaterialsWhereItemIsUsed(string.Empty, itemCode);
            try
            {
                if (rs.RecordCount > 0)
                    return true;
                return false;
            }
            finally
            {
                rs.CleanMemory();
            }
        }

        /// <summary>
        /// Same pattern for manufacturing orders: any row from
        /// GetListOfManufacturingOrderWhereItemIsUsed means the item is in use.
        /// </summary>
        bool CheckManufacturingOrderAssignments(string itemCode)
        {
            CTRecordset rs = new CylaLia.ProcessForce.API.Queries.ItemDetails.ItemDetailsBaseQuerties().GetListOfManufacturingOrderWhereItemIsUsed(string.Empty, itemCode);
            try
            {
                if (rs.RecordCount > 0)
                    return true;
                return false;
            }
            finally
            {
                rs.CleanMemory();
            }
        }

        /// <summary>
        /// When OADM.MltpBrnchs is "Y", compares the code with U_DefaultComp of each OBPL row and
        /// returns true on the first match. Otherwise it compares with the single code from
        /// GetMrpDumbItemCode. No match, or no branch rows, returns false.
        /// </summary>
        bool CheckMrpDumbItemCode(string itemCode)
        {
            if(QueryManager.ExecuteSimpleQuery<string>("", "OADM", "MltpBrnchs").ToString() == "Y")
            {
                QueryManager basicConfigurationQueryManager = new QueryManager()
                {
                    SimpleTableName = "OBPL"
                };
                basicConfigurationQueryManager.SetSimpleResultFields("U_DefaultComp");

                using (CTRecordset recordSet = basicConfigurationQueryManager.ExecuteSimpleParameters("", new object[] { }))
                {
                    int recordsCount = recordSet.RecordCount;
                    if (recordsCount == 0)
                        return false;

                    for (int i = 0; i < recordsCount; i++)
                    {
                        if(recordSet.Fields.Item("U_DefaultComp").Value.ToString() == itemCode)
                            return true;
                        
                        recordSet.MoveNext();
                    }
                }
            }
            else
            {
                if (CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetMrpDumbItemCode(String.Empty) == itemCode)
                    return true;
            }
            return false;
        }                

        /// <summary>
        /// True only when InvntItem, SellItem, PrchseItem and AssetItem are all "N" and EvalSystem
        /// is "S"; any other combination returns false. The form itself is not released here, since
        /// the caller keeps using it after this check.
        /// </summary>
        bool CheckDumbItemData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = dataSource.DBDataSources;
            SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("OITM");
            try
            {
                if (dbDataSource.GetValue("InvntItem", 0).Trim() == "N" && dbDataSource.GetValue("SellItem", 0).Trim() == "N" && dbDataSource.GetValue("PrchseItem", 0).Trim() == "N" && dbDataSource.GetValue("AssetItem", 0).Trim() == "N" && dbDataSource.GetValue("EvalSystem", 0).Trim() == "S")
                    return true;
                return false;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
	}
}
