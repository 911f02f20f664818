/*
 * Handles context-menu clicks on forms whose events this attribute enables, both before and after
 * the menu action runs. OnMenuClickBefore dispatches on the menu UID. Depending on the menu, it
 * narrows and opens choose-from-list pickers, copies the item code into user data sources, or
 * finds or creates substitute, item-details and bill-of-materials records and opens their forms.
 * Three of its five branches take the item code from ItemMasterDataForm.ItemCodes keyed by
 * ItemMasterDataContextMenuInitializer.FormUid, not from the event's form. OnMenuClickAfter strips
 * three submenus from menu "1280", and three private helpers query the substitute and
 * bill-of-materials tables.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using System;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    using UDO = CylaLia.ProcessForce.API.Core.ObjectTypes;
    /// <summary>
    /// The attribute value is the same string that the multiple-BOM branch compares with
    /// ActiveForm.TypeEx before it clicks the picker.
    /// </summary>
    [EnableEvent("150")]
    class ItemMasterDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Occurs before a menu item is clicked. 
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This branch opens the hidden costing picker, filtered to the item shown on the
            // clicked form. When the form has no item code, nothing happens and the click goes on
            // unchanged.
            if (menuEvent.MenuUID == "HdnItcCst")
            {
                try
                {
                    SAPbouiCOM.Form activeForm = menuEvent.CurrentForm;
                    // TrimEnd makes a value made only of trailing spaces count as empty at the
                    // next check.
                    string itemCode = activeForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        //Set CFL conditions 
                        SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
                        // One bracketed condition, U_ItemCode equal to the item code, so the
                        // picker lists only rows for this item.
                        SAPbouiCOM.Condition condition = conditions.Add();

                        condition.BracketOpenNum = 1;
                        condition.Alias = "U_ItemCode";
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = itemCode;
                        condition.BracketCloseNum = 1;

                        // The conditions must be set before ClickPicker below, or the picker would
                        // open without the item filter.
                        activeForm.ChooseFromLists.Item("DORBEFEN_HiddenItemCosting").SetConditions(conditions);

                        //Set userdatasource value to the form isn't focued
                        activeForm.DataSources.UserDataSources.Item("HdnItmCst").ValueEx = itemCode;

                        // Check if CFL pickers are activated.
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            //Simulate CFL pick 
                            EditText txtItemCode = (EditText)activeForm.Items.Item("HdnItcTbx").Specific;
                            // Opens the choose-from-list as if the user had pressed the edit
                            // text's picker button.
                            txtItemCode.ClickPicker();
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            // BubbleEvent is passed by value, so SetBubbleEvent is the way this
                            // handler cancels the menu action. The early return skips nothing
                            // else, because this branch ends here anyway.
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                }
                catch (System.Exception exc)
                {
                    // Any failure is logged and shown on the status bar. The menu click is not
                    // cancelled.
                    Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    StatusBarTools.DisplayErrorMessage(exc.Message);
                }
            }
            else if (menuEvent.MenuUID == "1287")
            {
                // Copies the item code into the CCtemCode user data source before the menu action
                // runs. Unlike the branch above, it does not check for an empty code.
                string itemCode = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = itemCode;
            }
            else if (menuEvent.MenuUID == "DORBEFEN_3_FORM_ITEM_MASTER")
            {
                // The code comes from the shared ItemCodes map. A missing key or an empty value
                // leaves the click with no effect and no message.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(ItemMasterDataContextMenuInitializer.FormUid))
                    if (!string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]))
                    {
                        var itemCode = ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid];
                        try
                        {
                            // One entry object serves both paths: GetByKey when a record exists,
                            // Code plus Add when it does not.
                            ISubstitute substituteEntry = UdoFactoryClass.CreateDocument(string.Empty, UDO.Substitute);
                            // A substitute record is keyed by the item code itself, as
                            // SubstituteEntryExists matches Code against it.
                            if (SubstituteEntryExists(itemCode))
                            {
                                // Zero from GetByKey means the record loaded. Any other result
                                // opens nothing and shows no message.
                                if (0 == substituteEntry.GetByKey(itemCode))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid], UDO.Substitute, false);
                                }
                            }
                            else
                            {
                                // The new record takes the item code as its key, so the GetByKey
                                // below can find it right after Add.
                                substituteEntry.Code = itemCode;
                                // A failed Add shows its error and returns without opening any
                                // form; only a thrown exception reaches the fallback below.
                                if (0 != substituteEntry.Add())
                                {
                                    StatusBarTools.DisplayErrorMessage(substituteEntry.ErrorDescription);
                                    return;
                                }
                                // Re-reads the record just added, so the form opens only once the
                                // database returns it.
                                if (0 == substituteEntry.GetByKey(itemCode))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid], UDO.Substitute, false);
                                }
                            }
                        }
                        catch
                        {
                            // Any exception in the try above lands here. That includes creating
                            // the entry, querying, getting or opening. The substitute form is then
                            // loaded empty so the user can enter the record by hand.
                            Form substituteEntryForm = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Substitute").LoadForm();
                            // Freezing stops the form from redrawing while mode and values change.
                            // The finally below unfreezes it even if filling throws.
                            substituteEntryForm.Freeze(true);
                            try
                            {
                                // Add mode is set first. The entry then reads the blank form,
                                // takes the item code as Code, and is written back, so the form
                                // shows the code already filled in.
                                substituteEntryForm.Mode = BoFormMode.fm_ADD_MODE;
                                ISubstitute substituteUIEntry = UdoFactoryClass.CreateDocument(string.Empty, UDO.Substitute);
                                substituteUIEntry.LoadFromForm(substituteEntryForm);
                                substituteUIEntry.Code = itemCode;
                                substituteUIEntry.LoadToFormAfterLoad(substituteEntryForm);
                            }
                            finally
                            {
                                substituteEntryForm.Freeze(false);
                            }
                        }
                    }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_1_FROM_ITEM_MASTER")
            {
                // Any of three gaps gives the same error: no form UID, no map entry, or an empty
                // item code.
                if (string.IsNullOrEmpty(ItemMasterDataContextMenuInitializer.FormUid) || !ItemMasterDataForm.ItemCodes.ContainsKey(ItemMasterDataContextMenuInitializer.FormUid) || string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_ItemDetailsCouldNotBeDisplayedError");
                    return;
                }

                // GetByItemCode looks up existing item details for the item. When U_ItemCode comes
                // back non-empty, a record exists and is opened by its Code.
                IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, UDO.ItemDetails) as IItemDetails;
                itemDetails.GetByItemCode(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);
                if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, UDO.ItemDetails, false);
                    // This list-view switch happens only for an existing record, not for one
                    // created just below.
                    ConnectionHolder.Application.ActivateMenuItem("1304");//switch to  UDO list view
                    return;
                }

                // Starts empty so the catch message still has a value if the assignment on the
                // next lines throws.
                var itemCode = "";

                try
                {
                    itemDetails.U_ItemCode = ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid];
                    itemCode = itemDetails.U_ItemCode;
                    // A nonzero Add result shows a fixed error and stops. The catch handles thrown
                    // exceptions only.
                    if (0 != itemDetails.Add())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_ItemDetailsCouldNotBeCreatedError");
                        return;
                    }
                    // Re-queries after Add, because the new record's Code, needed to open the
                    // form, is read from the database.
                    itemDetails.GetByItemCode(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);
                    if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, UDO.ItemDetails, false);
                        return;
                    }
                }
                catch (Exception exc)
                {
                    // Shows two messages: a translated one naming the item code, then the
                    // exception text.
                    ConnectionHolder.Application.SetStatusBarMessage(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsItemCode", itemCode), BoMessageTime.bmt_Medium, false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_ItemDetailsCouldNotBeCreatedException", exc.Message);
                    return;
                }

                // Reached only when Add succeeded but the re-query still found no U_ItemCode.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_ItemDetailsCouldNotBeDisplayedError");
            }
            else if (menuEvent.MenuUID == "DORBEFEN_2_FROM_ITEM_MASTER")
            {
                // Same checks as the item-details branch, but a failed check is silent here.
                if (!string.IsNullOrEmpty(ItemMasterDataContextMenuInitializer.FormUid) && ItemMasterDataForm.ItemCodes.ContainsKey(ItemMasterDataContextMenuInitializer.FormUid))
                    if (!string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]))
                        try
                        {
                            // The count picks the action. Zero shows a message, one opens that BOM
                            // directly, and more than one opens the BOM picker for the user to
                            // choose.
                            int numberOfRecordsToDisplay = GetBomCount(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);

                            if (0 == numberOfRecordsToDisplay)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_ItemMasterData_NoBOMsAreAvailable");
                            }
                            else if (1 == numberOfRecordsToDisplay)
                            {
                                // GetBomCode runs its own query and returns the first matching
                                // Code. Its empty-string case cannot arise here unless rows change
                                // between the two queries.
                                string bomCode = this.GetBomCode(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, UDO.BillOfMaterial, false);
                            }
                            else if (numberOfRecordsToDisplay > 1)
                            {
                                // This branch uses the application's active form, not
                                // menuEvent.CurrentForm. If that form's type is not "150", nothing
                                // happens.
                                SAPbouiCOM.Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                                if (activeForm.TypeEx == "150")
                                {
                                    SAPbouiCOM.EditText txtItemCode = (SAPbouiCOM.EditText)activeForm.Items.Item("bomTbx").Specific;
                                    // Check if CFL pickers are activated.
                                    if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                                    {
                                        //Simulate CFL pick 
                                        txtItemCode.ClickPicker();
                                    }
                                    else
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                        // Cancels the menu action through SetBubbleEvent and
                                        // warns, just as the costing branch does when pickers are
                                        // off.
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Errors from either helper arrive here wrapped, and only the outer
                            // message text is shown.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_BillOfMaterialsCouldNotBeDisplayedException", exc.Message);
                        }
            }
        }

        /// <summary>
        /// Occurs after a menu item is clicked. 
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Runs after each menu click this handler receives. It removes the ProcessForce
                // submenus if present, and the Exists checks keep RemoveEx from being called for
                // an absent UID.
                MenuItem moreMenu = ConnectionHolder.Application.Menus.Item("1280");
                //Check if ProcessForce UDO forms submenu menu exists. If true than remove the menu
                if (moreMenu.SubMenus.Exists("DORBEFEN_1_FROM_ITEM_MASTER"))
                {
                    moreMenu.SubMenus.RemoveEx("DORBEFEN_1_FROM_ITEM_MASTER");
                }
                //Check if ProcessForce items submenu menu exists. If true than remove the menu
                if (moreMenu.SubMenus.Exists("DORBEFEN_2_FROM_ITEM_MASTER"))
                {
                    moreMenu.SubMenus.RemoveEx("DORBEFEN_2_FROM_ITEM_MASTER");
                }
                //Check if DORBEFEN_SM_ItemAssignmentLocation submenu menu exists. If true than remove the menu
                if (moreMenu.SubMenus.Exists("ImdAsgLocMenuId"))
                {
                    moreMenu.SubMenus.RemoveEx("ImdAsgLocMenuId");
                }
            }
            catch (Exception e)
            {
                // Any failure in the removal is only shown as a short status-bar error. It is not
                // rethrown.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("An error occurred while context menu event was handing: {0}", e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        private bool SubstituteEntryExists(string itemCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OSIT";
            queryManager.SetSimpleResultFields(new[] { "Code" });
            queryManager.SetSimpleWhereFields(new[] { "Code" });

            // The using block disposes the recordset before the method returns, on every path.
            using (CTRecordset rs = queryManager.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                if (0 == rs.RecordCount)
                    return false;
                // Reads only the first row's Code. Extra rows do not change the result.
                string itemCodeInResult = rs.Fields.Item("Code").Value.ToString();
                if (string.IsNullOrEmpty(itemCodeInResult))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the bill of material code for the provided item code.
        /// </summary>
        /// <param name="itemCode">The item code.</param>
        /// <returns></returns>
        private string GetBomCode(string itemCode)
        {
            // Queries @DORBEFEN_OBOM for rows with U_ItemCode equal to the item code. It returns
            // the first row's Code, or an empty string when none match.
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OBOM";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            try
            {
                using (CTRecordset rs = queryManager.ExecuteSimpleParameters(string.Empty, itemCode))
                {
                    if (rs.RecordCount == 0)
                        return "";
                    return rs.Fields.Item("Code").Value;
                }
            }
            catch (Exception exc)
            {
                // Wraps any query failure in a new exception and keeps the original as its inner
                // exception.
                throw new Exception("Bill of Materials data retrieving failed.", exc);
            }
        }

        /// <summary>
        /// Gets the bill of material count for the provided item code.
        /// </summary>
        /// <param name="itemCode">The item code.</param>
        /// <returns></returns>
        private int GetBomCount(string itemCode)
        {
            try
            {
                // Uses the same table and filter as GetBomCode, so both helpers agree on which
                // rows count for an item.
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OBOM";
                queryManager.SetSimpleResultFields(new string[] { "Code" });
                queryManager.SetSimpleWhereFields(new string[] { "U_ItemCode" });
                using (CTRecordset rs = queryManager.ExecuteSimpleParameters(string.Empty, itemCode))
                {
                    // The count covers every BOM row for the item. For example, three BOMs for one
                    // item return 3, which sends the caller to the picker path.
                    return rs.RecordCount;
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Bill of Materials count calculating failed.", exc);
            }
        }
    }
}
