/*
 * Handles context-menu clicks by sending each menu UID in OnMenuClickBefore to its own action.
 * Depending on the UID, it filters and opens a choose-from-list picker, copies the item code into
 * a user data source, or finds or creates substitute, item-details and bill-of-materials records
 * and opens their forms. The item code comes either from the form's OITM data source or from the
 * static ItemCodes dictionary, looked up by the form UID held in
 * ItemMasterDataContextMenuInitializer.FormUid, so that entry must be filled before these menus
 * are clicked. After each click, OnMenuClickAfter removes three submenus from menu "1280", and
 * three private query helpers read user tables to choose the branch.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    /// <summary>
    /// The "150" given here is the same form type that the multiple-BOM branch requires of the
    /// active form before it clicks its picker; Loggable comes from PostSharp diagnostics.
    /// </summary>
    [EnableEvent("150")]
    [Loggable]
    class ItemMasterDataContextMenuEventHandler : ApplicationContextMenuEvent
    {

        /// <summary>
        /// Runs before the menu's own action, so every branch can still cancel the click with
        /// SetBubbleEvent(false). A UID that matches no branch is left untouched.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Item code is read from row 0 of the OITM data source with trailing spaces trimmed.
            // If it is empty, nothing is filtered or opened and the click goes on as usual.
            if (menuEvent.MenuUID == "HdnItcCst")
            {
                try
                {
                    var form = menuEvent.CurrentForm;
                    var itemCode = form.DataSources.DBDataSources.Item("OITM")
                            .GetValue("ItemCode", 0).TrimEnd();

                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        // Builds one bracketed condition, U_ItemCode equal to the current item, so
                        // the choose-from-list offers only rows for this item; the condition must
                        // be set before the picker is clicked.
                        Conditions conditions = new Conditions();
                        SAPbouiCOM.Condition condition = conditions.Add();
                        condition.BracketOpenNum = 1;
                        condition.Alias = "U_ItemCode";
                        condition.Operation = BoConditionOperation.co_EQUAL;
                        condition.CondVal = itemCode;
                        condition.BracketCloseNum = 1;

                        form.ChooseFromLists.Item("DORBEFEN_HiddenItemCosting").SetConditions(conditions);
                        form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx = itemCode;

                        // The picker can only be clicked when menu "15883" is checked; otherwise
                        // the user gets a translated warning and the click is cancelled.
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            FormTools.ClickPicker(form, "HdnItcTbx");
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are both registered and shown on the status bar, and are not
                    // rethrown, so the menu handling does not stop on a failure.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
            }
            else if (menuEvent.MenuUID == "1287")
            {
                // Copies the trimmed item code into the "CCtemCode" user data source in the before
                // phase, so the value is taken from the form before the menu's own action runs.
                var itemCode = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0).TrimEnd();
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("CCtemCode").Value = itemCode;
            }
            else if (menuEvent.MenuUID == "DORBEFEN_3_FORM_ITEM_MASTER")
            {
                // Needs an ItemCodes entry for the stored form UID with a non-empty value; without
                // it this branch does nothing at all, not even a message.
                if (CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes.ContainsKey(ItemMasterDataContextMenuInitializer.FormUid) && !String.IsNullOrEmpty(CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]))
                {
                    var itemCode = CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid];
                    try
                    {
                        // The existence check queries the user table directly, and only then does
                        // GetByKey load the object. A GetByKey result of 0 is treated as success,
                        // and only then is the substitute form opened for this code.
                        ISubstitute substitute = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Substitute);

                        if (SubstituteEntryExists(itemCode))
                        {
                            if (substitute.GetByKey(itemCode) == 0)
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid], ObjectTypes.DORBEFEN_Substitute);
                            }

                        }
                        else
                        {
                            substitute.Code = itemCode;
                            // Only reached when no row with this code exists. If Add fails, the
                            // handler shows an error and returns without opening anything.
                            if (substitute.Add() != 0)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(string.Format("Substitute record for item {0} could not be created.", itemCode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                return;
                            }
                            if (substitute.GetByKey(itemCode) == 0)
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid], ObjectTypes.DORBEFEN_Substitute);
                            }
                        }
                    }
                    catch
                    {

                        SAPbouiCOM.Form form = FormDispatcher.Dispatch("DORBEFEN_Substitute").LoadForm();
                        // The form stays frozen while its mode and data are set, and the finally
                        // block unfreezes it even if loading the bean throws.
                        form.Freeze(true);
                        try
                        {
                            form.Mode = BoFormMode.fm_ADD_MODE;
                            ISubstitute substitute = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Substitute);
                            (substitute as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            substitute.Code = itemCode;
                            (substitute as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                        }
                        finally
                        {
                            form.Freeze(false);

                        }
                    }


                }


            }
            else
            if (menuEvent.MenuUID == "DORBEFEN_1_FROM_ITEM_MASTER")
            {
                // Same guard as the substitute branch plus an explicit FormUid check; if any part
                // fails, control drops to the error message at the end of this branch.
                if (!string.IsNullOrEmpty(ItemMasterDataContextMenuInitializer.FormUid) && CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes.ContainsKey(ItemMasterDataContextMenuInitializer.FormUid) && !String.IsNullOrEmpty(CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]))
                {
                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_ItemDetails) as IItemDetails;
                    itemDetails.GetByItemCode(CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);

                    // A non-empty U_ItemCode after GetByItemCode shows that a record already
                    // exists, and its Code, not the item code, is the key used to open the form.
                    if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, API.Core.ObjectTypes.DORBEFEN_ItemDetails);
                        return;
                    }
                    // Declared outside the try so the catch message can name the item. It stays
                    // empty if the exception comes before the assignment.
                    var itemCode = "";
                    try
                    {
                        itemDetails.U_ItemCode = CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid];
                        itemCode = itemDetails.U_ItemCode;
                        if (itemDetails.Add() != 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_ItemDetailsCouldNotBeCreatedError");
                            return;
                        }
                        // Reloads after a successful Add to get the generated Code. If the reload
                        // still finds no U_ItemCode, execution leaves the try and reaches the
                        // "could not be displayed" message below.
                        itemDetails.GetByItemCode(CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);

                        if (!string.IsNullOrEmpty(itemDetails.U_ItemCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, API.Core.ObjectTypes.DORBEFEN_ItemDetails);                          
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.SetStatusBarMessage(
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CannotAddItemDetailsItemCode", itemCode), BoMessageTime.bmt_Medium, false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_ItemDetailsCouldNotBeCreatedException", ex.Message);
                        return;
                    }

                }
                // Reached when the form UID or item code is missing, or when a newly added record
                // cannot be found again.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_ItemDetailsCouldNotBeDisplayedError");
            }
            else if (menuEvent.MenuUID == "DORBEFEN_2_FROM_ITEM_MASTER")
            {
                // The if has no braces, so the try is its only statement and nothing runs when the
                // guard fails.
                if (!string.IsNullOrEmpty(ItemMasterDataContextMenuInitializer.FormUid) && CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes.ContainsKey(ItemMasterDataContextMenuInitializer.FormUid) && !String.IsNullOrEmpty(CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]))
                    try
                    {
                        // The count picks the path. 0 shows an information message, 1 opens that
                        // BOM directly, and 2 or more open the "bomTbx" picker so the user chooses
                        // one.
                        int bomCount = GetBomCount(CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);
                        if (bomCount == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemMasterData_NoBOMsAreAvailable");
                        }
                        else if (bomCount == 1)
                        {
                            // Only called when exactly one row matches, so the first row
                            // GetBomCode returns is the only one. It is a separate query from the
                            // count.
                            var bomDocCode = GetBomCode(CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", bomDocCode, API.Core.ObjectTypes.DORBEFEN_BillOfMaterials);
                        }
                        else if (bomCount > 1)
                        {
                            // The picker is clicked on the currently active form, and only if its
                            // TypeEx is "150". For any other active form the click does nothing
                            // and shows no message.
                            SAPbouiCOM.Form formObject = ConnectionHolder.Application.Forms.ActiveForm;
                            if (formObject.TypeEx == "150")
                            {
                                if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                                {
                                    FormTools.ClickPicker(formObject, "bomTbx");
                                }
                                else
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                    SetBubbleEvent(false);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_BillOfMaterialsCouldNotBeDisplayedException", ex.Message);
                    }
            }
        }

        /// <summary>
        /// Runs after every menu click routed to this handler, whatever its UID. Each submenu is
        /// checked with Exists first, so removing one that is absent is never tried.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                var hiddenItemCostingMenu = ConnectionHolder.Application.Menus.Item("1280");
                if (hiddenItemCostingMenu.SubMenus.Exists("DORBEFEN_1_FROM_ITEM_MASTER"))
                {
                    hiddenItemCostingMenu.SubMenus.RemoveEx("DORBEFEN_1_FROM_ITEM_MASTER");
                }
                if (hiddenItemCostingMenu.SubMenus.Exists("DORBEFEN_2_FROM_ITEM_MASTER"))
                {
                    hiddenItemCostingMenu.SubMenus.RemoveEx("DORBEFEN_2_FROM_ITEM_MASTER");
                }
                if (hiddenItemCostingMenu.SubMenus.Exists("ImdAsgLocMenuId"))
                {
                    hiddenItemCostingMenu.SubMenus.RemoveEx("ImdAsgLocMenuId");
                }
            }
            catch (Exception ex)
            {
                // Failures are only reported on the status bar; nothing is rethrown or registered,
                // unlike the hidden-costing branch.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("An error occurred while context menu event was handing: {0}", ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        private bool SubstituteEntryExists(string itemCode)
        {
            QueryManager qm = new Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OSIT";

            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "Code" });
            // The recordset sits in a using block, so it is disposed on every return path,
            // including the early false.
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", itemCode))
            {
                if (rs.RecordCount == 0) return false;
                else
                {
                    string code = rs.Fields.Item("Code").Value.ToString();
                    if (!string.IsNullOrEmpty(code))
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        private string GetBomCode(string itemCode)
        {
            QueryManager qm = new Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OBOM";

            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            try
            {
                using (CTRecordset rs = qm.ExecuteSimpleParameters("", itemCode))
                {
                    if (rs.RecordCount == 0) return "";
                    else
                        return rs.Fields.Item("Code").Value;

                }
            }
            catch (Exception ex)
            {
                throw new Exception("Bill of Materials data retrieving failed.", ex);
            }
        }

        private int GetBomCount(string itemCode)
        {
            try
            {
                QueryManager qm = new Core.DI.Database.QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OBOM";

                qm.SetSimpleResultFields(new string[] { "Code" });
                qm.SetSimpleWhereFields(new string[] { "U_ItemCode" });
                using (CTRecordset rs = qm.ExecuteSimpleParameters("", itemCode))
                {
                    return rs.RecordCount;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Bill of Materials count calculating failed.", ex);
            }
        }
    }
}
