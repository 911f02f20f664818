/*
 * Keeps ProcessForce records in step with the item master record shown on form type "150". These
 * records are item details with their revisions, preferred vendors, bill of materials
 * descriptions, item costing and planning values. The load handler records the loaded item code
 * for each form UID in ItemMasterDataForm.ItemCodes. The update-before handler compares that
 * stored code with the code now on the form to detect a rename; it blocks the rename when bills of
 * materials or manufacturing orders still use the old code, and otherwise notes the old and new
 * codes in static dictionaries keyed by the form UID. The update-after handler uses those
 * dictionaries, _UpdateItemCode and the planning status entries, then clears them. Checks cancel
 * the event through SetBubbleEvent(false, message).
 */
using CylaLia.Core.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using CylaLia.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    /// <summary>
    /// Registers the handler for form type "150"; HandleEvent below applies the same type filter to
    /// each business object event.
    /// </summary>
    [EnableEvent("150")]
    class ItemMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Instance copy of the last non-empty item code seen during add, update or delete
        /// handling. CreateItemDetails declares a local of the same name, so inside that method the
        /// bare name means the local and this field is reached only through this.
        /// </summary>
        private string costingItemCode;
        /// <summary>
        /// Static, so it is shared by every instance and every open form. Update-before sets it to
        /// the form's item code, even when that code is empty. Update-after reads it for the item
        /// group check and resets it to "" in a finally block.
        /// </summary>
        private static string _UpdateItemCode = "";
        /// <summary>
        /// Maps a form UniqueID to the item code the form held before a rename. The entry is filled
        /// in update-before only when the stored code differs from the form's code, and
        /// update-after removes it whether or not the costing synchronizer succeeds.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> ItemCostingSynchronizationOldItemCodes = new System.Collections.Generic.Dictionary<string, string>(1);
        /// <summary>
        /// Partner of the old-codes map with the same key. It holds the new item code after a
        /// rename; update-after only checks that the key is present before it synchronizes and then
        /// removes the entry.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> ItemCostingSynchronizationNewItemCodes = new System.Collections.Generic.Dictionary<string, string>(1);

        public ItemMasterDataDataEventHandler()
            : base()
        {
            // Starts empty so the field is never null before the first add, update or delete
            // handler assigns it.
            costingItemCode = "";
        }
        /// <summary>
        /// Add-before runs no checks; all add-related work happens in OnFormDataAddAfter once the
        /// add has succeeded.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        private void CreateItemDetails(PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            // Read before the try block, so an error here propagates to the caller instead of
            // being caught below.
            var costingItemCode = sapForm.DataSources.UserDataSources.Item("CCtemCode").Value.Trim();
            string itemCode = "";

            try
            {
                var itemMasterData = sapForm.DataSources.DBDataSources.Item("OITM");
                // Only trailing padding is removed from the item code, while the three flags below
                // are trimmed on both sides before being compared.
                itemCode = itemMasterData.GetValue("ItemCode", 0).TrimEnd();
                var evalSystem = itemMasterData.GetValue("EvalSystem", 0).TrimEnd();
                var manBtchNum = itemMasterData.GetValue("ManBtchNum", 0).Trim();
                var manSerNum = itemMasterData.GetValue("ManSerNum", 0).Trim();
                string prevEvalSystem = string.Empty, prevManBtchNum = string.Empty, prevManSerNum = string.Empty;
                // The source item is queried only when a source code was given; otherwise the
                // three previous values stay empty and the first branch below is chosen.
                if (!string.IsNullOrEmpty(costingItemCode))
                {
                    var q = new CylaLia.Core.DI.Database.QueryManager();
                    q.SimpleTableName = "OITM";
                    q.SetSimpleResultFields(new string[] { "EvalSystem", "ManBtchNum", "ManSerNum" });
                    q.SetSimpleWhereFields(new string[] { "ItemCode" });
                    // Takes the first row of OITM matching the source item code; the three fields
                    // are converted to strings so they can be compared with the form values.
                    using (var rs = q.ExecuteSimpleParameters(string.Empty, new object[] { costingItemCode }))
                    {
                        prevEvalSystem = Convert.ToString(rs.Fields.Item("EvalSystem").Value);
                        prevManBtchNum = Convert.ToString(rs.Fields.Item("ManBtchNum").Value);
                        prevManSerNum = Convert.ToString(rs.Fields.Item("ManSerNum").Value);
                    }
                }

                // Stores the new code in the instance field; the local costingItemCode still holds
                // the source item code.
                if (!string.IsNullOrEmpty(itemCode))
                {
                    this.costingItemCode = itemCode;
                }
                // A copy is made only when the source exists and all three flags match. Example:
                // the source has ManBtchNum "Y" and the new item has "N", so the details are built
                // from the configuration instead of copied.
                if ((string.IsNullOrEmpty(costingItemCode)) || (!evalSystem.Equals(prevEvalSystem)) || (!manBtchNum.Equals(prevManBtchNum)) || (!manSerNum.Equals(prevManSerNum)))
                {
                    var itemDetail = UdoFactoryClass.CreateDocument( "",ObjectTypes.ItemDetails) as IItemDetails;
                    // GetByItemCode returns false when no details exist for the new code; an
                    // existing record is left unchanged and nothing is added.
                    if (!itemDetail.GetByItemCode(itemCode))
                    {
                        var q = new CylaLia.Core.DI.Database.QueryManager();
                        q.SimpleTableName = "@DORBEFEN_CONFIG";
                        q.SetSimpleResultFields(new string[] { "U_RevCode", "U_RevName" });
                        // No where fields are set, so the first row of the configuration table
                        // supplies the default revision code and name.
                        using (var rs = q.ExecuteSimpleParameters("",new object[] { }))
                        {
                            itemDetail.U_ItemCode = itemCode;
                            // These setters fill the current row of the Revisions collection; the
                            // new revision is marked default, formally released, and the MRP and
                            // costing default.
                            itemDetail.Revisions.U_Code = rs.Fields.Item("U_RevCode").Value;
                            itemDetail.Revisions.U_Description = rs.Fields.Item("U_RevName").Value;
                            itemDetail.Revisions.U_Default = API.Enumerators.YesNoType.Yes;
                            itemDetail.Revisions.U_Status = RevisionStatus.FormallyReleased;
                            itemDetail.Revisions.U_IsMrpDefault = API.Enumerators.YesNoType.Yes;
                            itemDetail.Revisions.U_IsCostingDefault = API.Enumerators.YesNoType.Yes;
                            // Add returns 0 on success; any other value is reported through
                            // SetBubbleEvent together with the new item code.
                            var result = itemDetail.Add();
                            if (result != 0)
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsError", itemCode));
                            }
                        }
                    }
                }
                else
                {
                    // Copy branch: the source item's details are loaded. If the source has none,
                    // no details are created for the new item in this branch.
                    var itemDetail = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemDetails) as IItemDetails;
                    if (itemDetail.GetByItemCode(costingItemCode))
                    {
                        var itemDetailClon = itemDetail as CylaLia.ProcessForce.API.Core.UDOBean;

                        // Clone is called on the loaded record through its UDOBean view, and the
                        // record is then re-keyed to the new item code before it is added.
                        itemDetailClon.Clone();
                        itemDetail.U_ItemCode = itemCode;
                        // When the configuration flag U_DsbCpRv is "Y" (compared
                        // case-insensitively), the copied revisions are discarded and replaced by
                        // the configured default revision.
                        if (CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DsbCpRv").Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // dodatkowy kod ktory usunie nowa rewizje
                            int rowCount = itemDetail.Revisions.Count;
                            // The row count is captured before the loop because each delete
                            // shrinks the collection. Example: with three revisions, row 0 is
                            // deleted three times and the list ends empty.
                            for (int i = 0; i < rowCount; i++)
                            {
                                itemDetail.Revisions.DelRowAtPos(0);
                            }
                            //koniec dodatkowego kodu
                            var q = new CylaLia.Core.DI.Database.QueryManager();
                            // The configuration is read again, and its first row fills the
                            // revision fields exactly as in the create branch.
                            q.SimpleTableName = "@DORBEFEN_CONFIG";
                            q.SetSimpleResultFields(new string[] { "U_RevCode", "U_RevName" });
                            using (var rs = q.ExecuteSimpleParameters("", new object[] { }))
                            {
                                itemDetail.U_ItemCode = (itemCode);
                                itemDetail.Revisions.U_Code = rs.Fields.Item("U_RevCode").Value;
                                itemDetail.Revisions.U_Description = rs.Fields.Item("U_RevName").Value;
                                itemDetail.Revisions.U_Default = (CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes);
                                itemDetail.Revisions.U_Status = (RevisionStatus.FormallyReleased);
                                itemDetail.Revisions.U_IsMrpDefault = (CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes);
                                itemDetail.Revisions.U_IsCostingDefault = (CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes);
                            }
                    }
                        // The copied record is added whether or not its revisions were replaced,
                        // and a non-zero result is reported with the new item code.
                        var result = itemDetail.Add();
                        if (result != 0)
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsError", itemCode));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and displayed, then the status bar names the item.
                // itemCode is still empty if the failure happened before the OITM values were
                // read.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsException", ex.Message), true, ex);
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsItemCode", itemCode), SAPbouiCOM.BoMessageTime.bmt_Medium, false);
            }
        }

        /// <summary>
        /// After a successful add, this creates the item details and clears "CCtemCode" so a later
        /// add does not reuse the source code. It then calls Synchronize and refreshes the fixed
        /// and variable cost values. The stored form code is cleared whether or not the add
        /// succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                CreateItemDetails(businessObjectInfo);
                // Cleared only after CreateItemDetails, because that method reads this value.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
                Synchronize();
                UpdateFixedAndVariableValues(businessObjectInfo);
            }
            var form = businessObjectInfo.CurrentForm;

            // Blanking the stored code means update-before skips its rename checks until
            // OnFormDataLoadAfter stores a code for this form again.
            if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
            {
                ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = string.Empty;
            }

        }

        /// <summary>
        /// Runs two database updates for the item's fixed and variable values: item costing details
        /// first, then rolled costs. If the first one throws, the method returns and the second is
        /// skipped. Failures of the second are ignored. The finally block releases the COM
        /// wrappers, even on the early return for an empty item code.
        /// </summary>
        private void UpdateFixedAndVariableValues(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var md = form.DataSources;
            var dbSources = md.DBDataSources;
            var omastData = dbSources.Item("OITM");

            try
            {
                
                // An empty code means the form holds no item, so there is nothing to update; the
                // finally block still releases the objects.
                var itemCode = omastData.GetValue("ItemCode", 0).TrimEnd();
                if (string.IsNullOrEmpty(itemCode))
                {
                    return;
                }
                try
                {
                    var q = new CylaLia.ProcessForce.API.Queries.SystemQueries.BaseSystemQueries();
                    // Only the side effect of the query matters; the returned recordset is
                    // disposed at once by the empty using block.
                    using (var rs = q.UpdateItemCostingDetailsFixedAndVariableValues(string.Empty, itemCode))
                    { }
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    var q = new CylaLia.ProcessForce.API.Queries.SystemQueries.BaseSystemQueries();
                    // Reached only when the costing details update did not throw; an exception
                    // here is swallowed and the method ends normally.
                    using (var rs = q.UpdateItemRolledCostsFixedAndVariableValues(string.Empty, itemCode))
                    { }
                }
                catch (Exception)
                {
                }

            }
            finally
            {
                // Released from the innermost data source outward to the form. After this the form
                // object must not be used through these references.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(omastData);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(md);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        private string GetItemCostingCode(string itemCode, string revCode, string costCategory)
        {
            try
            {
                CylaLia.Core.DI.Database.QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OITC";
                queryManager.SetSimpleResultFields(new string[] { "Code" });
                queryManager.SetSimpleWhereFields(new string[] { "U_ItemCode", "U_RevCode", "U_CostCategoryCode" });
                // The three parameters are bound in the same order as the where fields: item code,
                // revision code, then cost category code.
                using (var rs = queryManager.ExecuteSimpleParameters("",new object[] { itemCode, revCode, costCategory })){
                    if (rs.RecordCount == 0)
                    {
                        return "";
                    }
                    else
                    {
                        return Convert.ToString(rs.Fields.Item("Code").Value);
                    }
                }

            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Has no body, so the calls from the add, update and delete after-handlers perform no
        /// work.
        /// </summary>
        private void Synchronize()
        {
        }

        /// <summary>
        /// Validates an item master update before it is saved. In order, it checks: a bill of
        /// materials for a non-stock, non-phantom item; renaming or changing the MRP dumb item;
        /// preferred vendor upkeep for the vendor set on the item; then rename handling for item
        /// details. Any unhandled exception cancels the update with a translated message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var mDBDataSources = form.DataSources.DBDataSources;
                var mdbDataSourcesItemItem = mDBDataSources.Item("OITM");

                var currentFormItemCode = mdbDataSourcesItemItem.GetValue("ItemCode", 0).TrimEnd();
                // Stored before any check so the after-handler can test the same code for an item
                // group change.
                _UpdateItemCode = currentFormItemCode;
                if (!string.IsNullOrEmpty(currentFormItemCode))
                {
                    costingItemCode = currentFormItemCode;
                }
                var invtItem = mdbDataSourcesItemItem.GetValue("InvntItem", 0).TrimEnd();
                var phntItem = mdbDataSourcesItemItem.GetValue("Phantom", 0).TrimEnd();
                // Example: the item has a row in "@DORBEFEN_OBOM", and both InvntItem and Phantom
                // are "N", so the update is refused.
                if (this.CheckBillOfMaterialsHeaderAssignment(currentFormItemCode) 
                    && invtItem == "N"
                    && phntItem == "N")
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataNonPhantomAndNonStockWhileBomExists"));
                    return;
                }
                // The code recorded when the form was loaded, or "" when this form has no entry.
                var itemCode = ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) ? ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] : "";

                // Blocks a rename away from a code that CheckMrpDumbItemCode recognises. Example:
                // the stored code matches a branch default component and the form now shows a
                // different code.
                if (!string.IsNullOrEmpty(currentFormItemCode) && !string.IsNullOrEmpty(itemCode))
                    if (currentFormItemCode != itemCode)
                        if (this.CheckMrpDumbItemCode(itemCode))
                        {
                            base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged1"));
                            return;
                        }
                // When the current code is the dumb item, its flags must still pass
                // CheckDumbItemData: not inventory, sales, purchase or asset, and EvalSystem "S".
                // Otherwise the update is cancelled and a second status message is shown.
                if (!string.IsNullOrEmpty(currentFormItemCode))
                    if (this.CheckMrpDumbItemCode(currentFormItemCode))
                        if (!this.CheckDumbItemData(form))
                        {
                            base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged1"));
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemMasterData_DumbItemDataCannotBeChanged2");
                            return;
                        }
                    
                // Vendor upkeep runs only when the item has a CardCode that is not already its
                // default preferred vendor. Every exception in this block is swallowed, so vendor
                // problems never cancel the item update.
                try
                {
                    var cardCode = mdbDataSourcesItemItem.GetValue("CardCode", 0).TrimEnd();
                    if (!string.IsNullOrEmpty(currentFormItemCode) &&
                        !(string.IsNullOrEmpty(cardCode)) &&
                        !(new CylaLia.ProcessForce.API.Queries.MRP.MRPBaseQueries().IsVendorTheDefaultPreferredVendor("",currentFormItemCode, cardCode))
                        )
                    {
                        // Looks up the existing preferred vendors record for the item; "" means
                        // none exists and a new record is created below.
                        var prefferedVendorId = GetPreferredVendorsId(currentFormItemCode);
                        if (string.IsNullOrEmpty(prefferedVendorId))
                        {
                            var pVen = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                            pVen.U_ItemCode = currentFormItemCode;
                            // Moves to the last row before filling it, so the new vendor line is
                            // written there and then added.
                            pVen.Rows.SetCurrentLine(pVen.Rows.Count - 1);
                            var todayDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(string.Empty);
                            // The validity period runs from the company date to 31 December of
                            // that same year. Example: a company date in March of year Y gives an
                            // end date of 31 December of year Y.
                            DateTime endDate = new DateTime(todayDate.Year,12,31);
                            pVen.Rows.U_ItemCode = pVen.U_ItemCode;
                            pVen.Rows.U_VendorCode = cardCode;
                            pVen.Rows.U_IsDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                            pVen.Rows.U_Percentage = 0;
                            pVen.Rows.U_StartDate = todayDate;
                            pVen.Rows.U_EndDate = endDate;
                            pVen.Rows.Add();
                            // The row itself is saved with U_IsDefault No, and SetDefaultVendor
                            // then marks the card code as the default vendor.
                            pVen.SetDefaultVendor(cardCode);
                            // The result of Add is not checked, and the surrounding catch hides
                            // any exception.
                            pVen.Add();
                        }
                        else
                        {
                            var pVen = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                            // GetByKey returns 0 on success; only then is a row appended to the
                            // existing record.
                            if (pVen.GetByKey((prefferedVendorId))==0)
                            {
                                pVen.Rows.SetCurrentLine(pVen.Rows.Count - 1);
                                var todayDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(string.Empty);
                                DateTime endDate = new DateTime(todayDate.Year, 12, 31);
                                // The row takes its item code from the loaded header rather than
                                // from the form.
                                pVen.Rows.U_ItemCode = pVen.U_ItemCode;
                                pVen.Rows.U_VendorCode = cardCode;
                                pVen.Rows.U_IsDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                                pVen.Rows.U_Percentage = 0;
                                pVen.Rows.U_StartDate = todayDate;
                                pVen.Rows.U_EndDate = endDate;
                                pVen.Rows.Add();
                                pVen.SetDefaultVendor(cardCode);
                                pVen.ValidatePeriodsPercentage = false;
                                // Saved with ValidatePeriodsPercentage turned off just before; the
                                // return value is not checked.
                                pVen.Update();
                            }
                        }

                    }
                }catch { }
                // Rename handling runs only when a non-empty code was stored for this form at load
                // time.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) &&
                    !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                {
                    var omastData = mDBDataSources.Item("OITM");
                    var itemCodeInForm = omastData.GetValue("ItemCode", 0).TrimEnd();
                    if (!string.IsNullOrEmpty(itemCodeInForm))
                    {
                        // update item details
                        if (ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] != itemCodeInForm)
                        {
                            // A rename is refused while the old code is still used in any bill of
                            // materials, and then while it is used in any manufacturing order.
                            if (this.CheckBillOfMaterialsAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataUpdate_BillOfMaterialsAreAssignedInfo"));
                                return;
                            }

                            if (this.CheckManufacturingOrderAssignments(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataUpdate_ManufacturingOrdersAreAssignedInfo"));
                                return;
                            }
                            try
                            {
                                // Keyed by the form's UniqueID, the same key the after-handler
                                // uses to find and remove the entries. Errors while filling the
                                // maps are swallowed.
                                var uid = form.UniqueID;
                                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(uid))
                                {
                                    ItemCostingSynchronizationOldItemCodes[uid] = ItemMasterDataForm.ItemCodes[uid];
                                }
                                else
                                {
                                    ItemCostingSynchronizationOldItemCodes.Add(uid, ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);
                                }

                                if (ItemCostingSynchronizationNewItemCodes.ContainsKey(uid))
                                {
                                    ItemCostingSynchronizationNewItemCodes[uid] = itemCodeInForm;
                                }
                                else
                                {
                                    ItemCostingSynchronizationNewItemCodes.Add(uid, itemCodeInForm);
                                }
                            }
                            catch
                            {
                            }

                            // Moves the old item's details to the new code. An empty U_ItemCode
                            // after GetByItemCode means no record was found, and then nothing is
                            // updated.
                            var itemDetail = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetail.GetByItemCode(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);
                            if (!string.IsNullOrEmpty(itemDetail.U_ItemCode))
                            {
                                itemDetail.U_ItemCode = itemCodeInForm;
                                // Called between the key change and Update so the item details
                                // object receives the change through MarkIntentionalItemCodeChange
                                // before saving.
                                itemDetail.MarkIntentionalItemCodeChange();
                                // A non-zero result cancels the item update and names the old item
                                // code.
                                if (itemDetail.Update() != 0)
                                {
                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                                }
                            }
                        }

                        // Runs for every update with both a stored and a current code, renamed or
                        // not. It prepares the planning status whose SynchronizeData flag the
                        // after-handler reads.
                        if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(businessObjectInfo.FormUID))
                        {
                            ItemMasterDataForm.ItemPlaningDataStatus[businessObjectInfo.FormUID].AskForSynchronization();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping the checks above cancels the update with its message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotUpdateItemException", ex.Message));
                return;
            }
        }
        private string GetPreferredVendorsId(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return "";
            }
            var q = new CylaLia.Core.DI.Database.QueryManager();
            q.SimpleTableName = "@DORBEFEN_OPVR";
            q.SetSimpleResultFields(new string[] { "Code" });
            q.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            using (var rs = q.ExecuteSimpleParameters(string.Empty, new object[] { itemCode }))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return Convert.ToString(rs.Fields.Item("Code").Value);
            }
        }

        private bool CheckBillOfMaterialsHeaderAssignment(string itemCode)
        {
            
            var billOfMaterialsCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty,"@DORBEFEN_OBOM", "Code", "U_ItemCode", itemCode);

            if (string.IsNullOrEmpty(billOfMaterialsCode))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finishes an item master update in independent steps, each with its own error handling.
        /// It refreshes the stored code, updates item details and BOM descriptions, runs costing
        /// sync after a rename, clears CCtemCode and revaluates, offers item group sync, and pushes
        /// planning values to revisions. The static maps, _UpdateItemCode and the planning status
        /// entry are all cleared here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sapForm = businessObjectInfo.CurrentForm;
            var currentItemCode = sapForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
            try
            {
               
                // Refreshing the stored code makes the next update-before compare against the
                // saved code. If this fails, the error is shown and the form is closed.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                {
                    ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = currentItemCode;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_CannotUpdateItemStaticCollection", ex.Message);
                sapForm.Close();
            }

            // update item description

            if (!string.IsNullOrEmpty(currentItemCode))
            {
                // Passes UpdateInventoryLines as a delegate to AEJobManager.ExecuteIfJobIsDisabled
                // together with the job name "RestoreItemDetailsJob". Whether it runs depends on
                // that call.
                CylaLia.Core.AppEngine.Jobs.AEJobManager.ExecuteIfJobIsDisabled(string.Empty,"ProcessForce", "RestoreItemDetailsJob", delegate { UpdateInventoryLines(currentItemCode); }, true);
                try
                {
                    // Each returned row gives a BOM Code and an ItemName. Each BOM is loaded and
                    // its description set to that name. A failure on one BOM is logged, and the
                    // loop continues because MoveNext sits outside the inner try.
                    using (var rs = CylaLia.ProcessForce.API.Queries.Query.SystemQueries.UpdateItemDescOnBOM(string.Empty,currentItemCode))
                    {
                        while (!rs.EoF)
                        {
                            var billOfMaterialCode = rs.Fields.Item("Code").Value;
                            var billOfMaterialDescription = rs.Fields.Item("ItemName").Value;
                            try
                            {
                                var billOfMaterial = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                                (billOfMaterial as CylaLia.ProcessForce.API.Core.UDOBean).GetByKey(billOfMaterialCode);
                                billOfMaterial.U_Description = billOfMaterialDescription;
                                // The result of Update is not checked, so only an exception counts
                                // as a failure for this row.
                                billOfMaterial.Update();
                            }
                            catch (Exception ex)
                            {
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("UpdateBOMDescriptionFailed", billOfMaterialCode, ex.Message), true, ex);
                            }
                            rs.MoveNext();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            var formUid = sapForm.UniqueID;
            try
            {

                // Both entries exist only after update-before detected a rename; the synchronizer
                // is given the old item code.
                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(formUid) && ItemCostingSynchronizationNewItemCodes.ContainsKey(formUid))
                {
                    var sinchronizer = new CylaLia.ProcessForce.API.DynamicCosting.Synchronization.ItemCostingDbSynchronizer(string.Empty) { ItemCode = ItemCostingSynchronizationOldItemCodes[formUid] };
                    sinchronizer.Execute();
                }
            }
            catch
            {
            }
            finally
            {
                // Both entries are removed whether the synchronizer ran, threw or was skipped, so
                // a later update of this form does not repeat the sync with stale codes.
                if (ItemCostingSynchronizationOldItemCodes.ContainsKey(formUid))
                {
                    ItemCostingSynchronizationOldItemCodes.Remove(formUid);
                }

                if (ItemCostingSynchronizationNewItemCodes.ContainsKey(formUid))
                {
                    ItemCostingSynchronizationNewItemCodes.Remove(formUid);
                }
            }

            if (businessObjectInfo.ActionSuccess)
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
                this.Synchronize();
                // Revaluate looks the form up again by its FormUID and applies any warehouse cost
                // changes recorded for it.
                this.Revaluate(businessObjectInfo.FormUID);
            }

            try
            {
                // Uses the code saved in update-before. With a single "Ok" button, MessageBox
                // returns 1 when that button is pressed, and only then does the item group costing
                // data sync run.
                if (DetectItemGroupCodeChange(_UpdateItemCode))
                {
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemGroupOnItemMasterDataChanged"), 1, "Ok", "", "") == 1)
                    {
                        if (!string.IsNullOrEmpty(_UpdateItemCode))
                        {
                            var itemGroupSynchronizer = new API.Documents.Costing.Synchronization.ItemGroupDataSynchronizer(string.Empty, _UpdateItemCode);
                            if (!itemGroupSynchronizer.Synchronize())
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemGroup_CostingDataUpdateFailure");
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Reset even after an exception, so the next update starts without a stale code.
                _UpdateItemCode = "";
            }

            try
            {
                // Pushes planning values from the status prepared in update-before into every
                // revision of the item details, but only when SynchronizeData is set.
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formUid))
                {
                    var status = ItemMasterDataForm.ItemPlaningDataStatus[formUid];
                    if (status.SynchronizeData)
                    {
                        if (ItemMasterDataForm.ItemCodes.ContainsKey(formUid))
                        {
                            var itemCode = ItemMasterDataForm.ItemCodes[formUid];
                            // This return still runs the finally below, which removes the status
                            // entry.
                            if (string.IsNullOrEmpty(itemCode)) return;
                            var itemDetail = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.ItemDetails) as IItemDetails;
                            itemDetail.GetByItemCode(itemCode);
                            if (!string.IsNullOrEmpty(itemDetail.U_ItemCode))
                            {
                                // Only values that are set overwrite revision fields. Example: if
                                // only LeadTime holds 5, each revision gets U_LeadTime 5 and keeps
                                // its other planning values.
                                foreach (var idetailsRev in itemDetail.Revisions)
                                {
                                    if (status.PlaningMethod != null)
                                    {
                                        idetailsRev.U_PlanningMethod = status.PlaningMethod;
                                    }
                                    if (status.ProcurementMethod != null)
                                    {
                                        idetailsRev.U_ProcurementMethod = status.ProcurementMethod;
                                    }
                                    if (status.OrderInterval.HasValue)
                                    {
                                        idetailsRev.U_OrderInterval = status.OrderInterval.Value;
                                    }
                                    if (status.OrderMultiple.HasValue)
                                    {
                                        // The nullable value is cast to double to match the
                                        // revision field.
                                        idetailsRev.U_OrderMultiple = (double)status.OrderMultiple.Value;
                                    }
                                    if (status.LeadTime.HasValue)
                                    {
                                        idetailsRev.U_LeadTime = status.LeadTime.Value;
                                    }
                                    if (status.ToleranceDays.HasValue)
                                    {
                                        idetailsRev.U_ToleranceDays = status.ToleranceDays.Value;
                                    }
                                    if (status.InternalLeadTime != null)
                                    {
                                        idetailsRev.U_ILeadTime = status.InternalLeadTime;
                                    }
                                    if (status.MinimumOrderQuantity.HasValue)
                                    {
                                        idetailsRev.U_MinOrderQty = (double)status.MinimumOrderQuantity.Value;
                                    }
                                    if (status.MaximumOrderQuantity.HasValue)
                                    {
                                        idetailsRev.U_MaxOrderQty = (double)status.MaximumOrderQuantity.Value;
                                    }


                                }

                                // A non-zero result from Update is reported with the stored item
                                // code.
                                if (itemDetail.Update() != 0)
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
                // Removed after every update, whether or not it was used, so each status entry is
                // consumed once.
                if (ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(formUid))
                {
                    ItemMasterDataForm.ItemPlaningDataStatus.Remove(formUid);
                }
            }
        }

        /// <summary>
        /// Loads the item's details and saves them again with IsUpdateBySQLProcedure set on the
        /// concrete ItemDetails type. Every exception is swallowed; if the object is not that
        /// concrete type, the as-cast yields null and the resulting exception is swallowed too.
        /// </summary>
        private void UpdateInventoryLines(string currentItemCode)
        {
            try
            {
                var itemDetail = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.ItemDetails) as IItemDetails;
                itemDetail.GetByItemCode(currentItemCode);
                if (!string.IsNullOrEmpty(itemDetail.U_ItemCode))
                {
                    (itemDetail as API.Documents.ItemDetails.ItemDetails).IsUpdateBySQLProcedure = true;
                    itemDetail.Update();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks whether an item may be deleted and deletes its item details first. The stored
        /// code must be non-empty. The item must not be a default coproduct component, or the
        /// branch default component when branches are enabled. It must not be used in any bill of
        /// materials or manufacturing order. Any failure, including a missing stored code, cancels
        /// the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var sapForm = businessObjectInfo.CurrentForm;

                var currentItemCode = sapForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode",0).TrimEnd();
                if (!string.IsNullOrEmpty(currentItemCode))
                {
                    costingItemCode = currentItemCode;
                }

                if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID) &&
                    !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]))
                {
                    if(!CylaLia.ProcessForce.API.Tools.MRP.MrpTools.AreBranchesEnabled(string.Empty))
                    {
                        // Without branches, the single configured component is compared with the
                        // code stored at load time.
                        if( CylaLia.ProcessForce.API.Configuration.GeneralSettings.MrpProductionOrderComponent == ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID])
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DefaultCoproductComponentInfo"));
                            return;
                        }
                    }
                    else
                    {
                        // With branches, the form's current code is looked up in OBPL, and the
                        // first matching branch name is put into the message.
                        var plName = IsItemUsedAsComponentInBranches(currentItemCode);
                        if (!string.IsNullOrEmpty(plName))
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DefaultCoproductComponentInfoBranch", plName ));
                            return;
                        }
                    }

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

                    // Deleted in the before-event so that a failed delete of the details (non-zero
                    // result) cancels the item delete as well.
                    IItemDetails itemDetail = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    itemDetail.GetByItemCode(ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]);
                    if (!string.IsNullOrEmpty(itemDetail.U_ItemCode))
                    {
                        if (itemDetail.Delete() != 0)
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotDeleteItemDetailsError", ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID]));
                        }
                    }
                }
                else
                {
                    // Thrown when no stored code exists; the catch below turns it into a cancelled
                    // delete with this message.
                    throw new Exception(Translation.GetTranslatedMessage( "DORBEFEN_IMD_InvalidItemCodeValue"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotDeleteItemException", ex.Message));
                return;
            }
        }

        /// <summary>
        /// Returns the BPLName of the first OBPL row whose U_DefaultComp equals itemCode, or ""
        /// when there is none.
        /// </summary>
        private string IsItemUsedAsComponentInBranches(string itemCode)
        {

            var q = new CylaLia.Core.DI.Database.QueryManager();
            q.SimpleTableName = "OBPL";
            q.SetSimpleResultFields(new string[] { "BPLName" });
            q.SetSimpleWhereFields(new string[] { "U_DefaultComp" });
            using (var rs = q.ExecuteSimpleParameters(string.Empty, new object[] { itemCode }))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return rs.Fields.Item("BPLName").Value.ToString();
            }
        }
       

        /// <summary>
        /// On success, clears the source code for copies and calls Synchronize. The stored form
        /// code is blanked whether or not the delete succeeded.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var mForm = businessObjectInfo.CurrentForm;

            if (businessObjectInfo.ActionSuccess)
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;

                this.Synchronize();
            }
            if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
            {
                ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = string.Empty;
            }
        }

        /// <summary>
        /// Runs each time a record is loaded into the form. It clears "CCtemCode", then records the
        /// loaded item code under the form UID. In the shown code this is the only place that adds
        /// entries to ItemMasterDataForm.ItemCodes. The two steps have separate try blocks, so a
        /// failure in the first does not skip the second.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = string.Empty;
            }
            catch (Exception)
            {
            }
            try
            {
                // Repeats the type filter of HandleEvent before the stored code is written.
                if (form.TypeEx == "150")
                {
                    var itemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();

                    if (ItemMasterDataForm.ItemCodes.ContainsKey(businessObjectInfo.FormUID))
                    {
                        ItemMasterDataForm.ItemCodes[businessObjectInfo.FormUID] = itemCode;
                    }
                    else
                    {
                        ItemMasterDataForm.ItemCodes.Add(businessObjectInfo.FormUID, itemCode);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler processes only events whose FormTypeEx is "150".
            return (businessObjectInfo.FormTypeEx == "150");
        }

        /// <summary>
        /// Returns true when the item group change query returns at least one row for the item; the
        /// recordset is cleaned in the finally block on both return paths.
        /// </summary>
        private bool DetectItemGroupCodeChange(string itemCode)
        {
            var q = new API.Queries.ItemDetails.ItemDetailsBaseQuerties();
            var rs = q.DetectItemGroupChange("",itemCode);
            try
            {
                if (rs.RecordCount == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            finally
            {
                rs.CleanMemory();
            }
        }

        /// <summary>
        /// Applies warehouse cost changes recorded for the form to item costing, then resets the
        /// form's cost status. For EvalSystem "S", each changed warehouse revalues the costing
        /// record of every item revision in category "000" and then saves it. Example: two changed
        /// warehouses and three revisions give up to six Get, Revaluate and Update rounds.
        /// </summary>
        private void Revaluate(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var itemCode = form.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
            var evalSystem = form.DataSources.DBDataSources.Item("OITM").GetValue("EvalSystem", 0).TrimEnd();
            // Returns without resetting the status when the code or the evaluation system is
            // empty, or when no status exists for the form.
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(evalSystem) || ItemMasterDataForm.ItemCostStatus == null || !ItemMasterDataForm.ItemCostStatus.ContainsKey(formUid))
            {
                return;
            }
            if (evalSystem == "S")
            {
                foreach (var ware in ItemMasterDataForm.ItemCostStatus[formUid].WarehouseCostStatus)
                {
                    if (ware.IsChanged)
                    {
                        foreach (var revCode in CylaLia.ProcessForce.API.Documents.Costing.CostingTools.GetItemRevisions("", itemCode))
                        {
                            var itemCostingDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as API.Documents.Costing.ItemCosting.IItemCosting;
                            // Get returns false when no costing record exists for that revision
                            // and category, and that revision is then skipped.
                            if (itemCostingDocument.Get(itemCode, revCode, "000"))
                            {
                                itemCostingDocument.Revaluate(ware.Cost, ware.Warehouse);
                                if (itemCostingDocument.Update() != 0)
                                {
                                    // An update failure is shown in the status bar with the item,
                                    // revision and category, and the loop continues.
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_InventoryRevaluation_ItemCostingDataUpdateFailure", new object[] { itemCode, revCode, "000" });
                                }
                            }
                        }
                    }
                }
            }
            // Reset for every evaluation system that reaches this point, so recorded changes are
            // applied at most once.
            ItemMasterDataForm.ItemCostStatus[formUid] = new ItemCostUpdateStatus();
        }

        private System.Collections.Generic.List<string> GetItemAvailableLocationCodes(string itemCode)
        {
            System.Collections.Generic.List<string> codes = new System.Collections.Generic.List<string>();
            CylaLia.Core.DI.Database.QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIUL";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            using (var rs = queryManager.ExecuteSimpleParameters("",new object[] { itemCode })){
                var recCount = rs.RecordCount;
                for (int i = 0; i < recCount; i++)
                {
                    codes.Add(Convert.ToString(rs.Fields.Item("Code").Value));
                    rs.MoveNext();
                }
                return codes;
            }
        }

        private System.Collections.Generic.List<string> GetItemLocationCodes(string itemCode)
        {
            System.Collections.Generic.List<string> codes = new System.Collections.Generic.List<string>();
            CylaLia.Core.DI.Database.QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OITL";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            using (var rs = queryManager.ExecuteSimpleParameters("", new object[] { itemCode }))
            {
                var recCount = rs.RecordCount;
                for (int i = 0; i < recCount; i++)
                {
                    codes.Add(Convert.ToString(rs.Fields.Item("Code").Value));
                    rs.MoveNext();
                }
                return codes;
            }
        }

        /// <summary>
        /// Returns true when at least one bill of materials uses the item; the recordset is cleaned
        /// in the finally block.
        /// </summary>
        private bool CheckBillOfMaterialsAssignments(string itemCode)
        {
            var rs = new API.Queries.ItemDetails.ItemDetailsBaseQuerties().GetListOfBillOfMaterialsWhereItemIsUsed(string.Empty,itemCode);
            try
            {
                if (rs.RecordCount > 0)
                {
                    return true;
                }
                return false;
            }
            finally
            {
                rs.CleanMemory();
            }
        }

        /// <summary>
        /// Returns true when at least one manufacturing order uses the item; the recordset is
        /// cleaned in the finally block.
        /// </summary>
        private bool CheckManufacturingOrderAssignments(string itemCode)
        {
            var rs = new API.Queries.ItemDetails.ItemDetailsBaseQuerties().GetListOfManufacturingOrderWhereItemIsUsed(string.Empty,itemCode);
            try
            {
                if (rs.RecordCount > 0)
                {
                    return true;
                }
                return false;
            }
            finally
            {
                rs.CleanMemory();
            }
        }

        /// <summary>
        /// When OADM's MltpBrnchs is "Y", scans every OBPL row for a U_DefaultComp equal to
        /// itemCode. Otherwise it compares itemCode with the single code from GetMrpDumbItemCode.
        /// Example: with branches on, rows "A" and "B" and itemCode "B", it returns true on the
        /// second row. An empty OBPL gives false.
        /// </summary>
        private bool CheckMrpDumbItemCode(string itemCode)
        {
            if(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty,"OADM","MltpBrnchs").ToString()=="Y")
            {
                var q = new CylaLia.Core.DI.Database.QueryManager();
                q.SimpleTableName = "OBPL";
                q.SetSimpleResultFields(new string[] { "U_DefaultComp" });
                using (var rs = q.ExecuteSimpleParameters(string.Empty, new object[] { }))
                {
                    int recCount = rs.RecordCount;
                    if (recCount == 0)
                    {
                        return false;
                    }
                    for (int i = 0; i < recCount; i++)
                    {
                        if (rs.Fields.Item("U_DefaultComp").Value.ToString() == itemCode)
                        {
                            return true;
                        }
                        rs.MoveNext();
                    }
                }
            }
            else
            {
                if(API.Tools.ItemUtils.ItemDetails.GetMrpDumbItemCode(string.Empty) == itemCode)
                { return true; }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when InvntItem, SellItem, PrchseItem and AssetItem are all "N" and
        /// EvalSystem is "S". The data source wrappers are released in the finally block; the form
        /// itself stays with the caller.
        /// </summary>
        private bool CheckDumbItemData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource md = form.DataSources;
            SAPbouiCOM.DBDataSources dbSources = md.DBDataSources;
            SAPbouiCOM.DBDataSource omastData = dbSources.Item("OITM");
            
            try
            {
                if (omastData.GetValue("InvntItem", 0).Trim() == "N"
                    && omastData.GetValue("SellItem", 0).Trim() == "N"
                    && omastData.GetValue("PrchseItem", 0).Trim() == "N"
                    && omastData.GetValue("AssetItem", 0).Trim() == "N"
                    && omastData.GetValue("EvalSystem", 0).Trim() == "S"
                    )
                    return true;
                else
                    return false;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(omastData);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(md);
            }
        }
    }
}
