/*
 * Adds custom entries to the SAP Business One right-click menu for form type "150" just before the
 * menu opens, and takes them off again once the right-click is done. Both handlers work on the
 * submenus of menu "1280". The before-handler adds a costing entry when the form is in OK mode. It
 * adds three more entries only when the form has a recorded item code, and it then stores that
 * form's UID in the shared static FormUid. The after-handler removes whichever of the four entries
 * exist.
 */
using System;
using System.Resources;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Connection;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP;
using CylaLia.ProcessForce.Core.Logging;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    [EnableEvent("150")]
    partial class ItemMasterDataContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Starts FormUid empty, so no form counts as recorded until a qualifying right-click sets
        /// it.
        /// </summary>
        static ItemMasterDataContextMenuInitializer()
        {
            FormUid = "";
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "150")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    // One creation package is reused for every entry, so each property is set
                    // again before each AddEx call.
                    MenuCreationParams oCreationPackage = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    MenuItem oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    Menus oMenus = oMenuItem.SubMenus;

                    // fm_OK_MODE means the form shows a record with no unsaved changes; in any
                    // other mode the costing entry is not added.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = "HdnItcCst";
                        oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DisplayItemCosting");
                        oCreationPackage.Enabled = true;
                        // Count + 1 appends at the end: with 5 submenus the entry goes to 6, and
                        // the next to 7, because Count grows after each add.
                        oCreationPackage.Position = oMenuItem.SubMenus.Count + 1;
                        _ = oMenus.AddEx(oCreationPackage);
                    }

                    // ContainsKey is checked first, so the indexer is only read for a form UID
                    // that is present.
                    if (ItemMasterDataForm.ItemCodes.ContainsKey(eventInfo.FormUID) &&
                        !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[eventInfo.FormUID]))
                    {
                        // Overwritten on each qualifying right-click and not cleared by either
                        // handler here.
                        FormUid = eventInfo.FormUID;
                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = ShowItemDetailsMenuId;
                        oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_1_FORM_ITEM_MASTER");
                        oCreationPackage.Enabled = true;
                        oCreationPackage.Position = oMenuItem.SubMenus.Count + 1;
                        _ = oMenus.AddEx(oCreationPackage);

                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = ShowBillOfMaterialsMenuId;
                        oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_2_FORM_ITEM_MASTER");
                        oCreationPackage.Enabled = true;
                        oCreationPackage.Position = oMenuItem.SubMenus.Count + 1;
                        _ = oMenus.AddEx(oCreationPackage);

                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = ShowSubstitutes;
                        // Uses the menu ID itself as the translation key, unlike the two entries
                        // above.
                        oCreationPackage.String = Translation.GetTranslatedMessage(ShowSubstitutes);
                        oCreationPackage.Enabled = true;
                        oCreationPackage.Position = oMenuItem.SubMenus.Count + 1;
                        _ = oMenus.AddEx(oCreationPackage);
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"An error occurred while context menu was initializing: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "150")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    // Each removal is guarded by Exists, because entries may not have been added.
                    // For example, the costing entry is skipped outside OK mode.
                    MenuItem oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    if (oMenuItem.SubMenus.Exists("HdnItcCst"))
                        oMenuItem.SubMenus.RemoveEx("HdnItcCst");
                    
                    if (oMenuItem.SubMenus.Exists(ShowItemDetailsMenuId))
                        oMenuItem.SubMenus.RemoveEx(ShowItemDetailsMenuId);

                    if (oMenuItem.SubMenus.Exists(ShowBillOfMaterialsMenuId))
                        oMenuItem.SubMenus.RemoveEx(ShowBillOfMaterialsMenuId);

                    if (oMenuItem.SubMenus.Exists(ShowSubstitutes))
                        oMenuItem.SubMenus.RemoveEx(ShowSubstitutes);
                }
                catch (Exception ex)
                {
                    // Same reporting as when adding, so a failed removal does not stop the event.
                    ConnectionHolder.Application.StatusBar.SetText($"An error occurred while context menu was disposing: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }
    }
}
