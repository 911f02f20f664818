/*
 * Adds two string entries to the submenu of the application menu with unique ID "1280" and removes
 * them again by their unique IDs. The labels are looked up through Translation using message keys.
 * The UIDs come from members of this partial class. CreateContextMenu builds both entries from one
 * MenuCreationParams object. RemoveContexMenu matches submenu entries against the same two UIDs.
 * Both right-click overrides have empty bodies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using Application = CylaLia.Core.Application;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryDocument
{
    partial class InventoryDocumentContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryDocumentContextMenuInitializer()
        {

        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        private void CreateContextMenu()
        {
            // If anything in this block throws, the exception is swallowed; a failure in the first
            // AddEx also skips the second entry.
            try
            {
                // The one creation package is reused for both entries, so every field the second
                // entry needs is assigned again before its AddEx.
                MenuCreationParams oCreationPackage =
                    (MenuCreationParams)(GetApplication().CreateObject(BoCreatableObjectType
                        .cot_MenuCreationParams));
                MenuItem oMenuItem = GetApplication().Menus.Item("1280");
                // oMenus and oMenuItem.SubMenus refer to the same submenu collection, so counting
                // through either reflects entries added through the other.
                Menus oMenus = oMenuItem.SubMenus;
                string lang = base.application.Language.ToString();
                Translation.GetTranslatedMessage(lang);

                oCreationPackage.Type = BoMenuType.mt_STRING;
                oCreationPackage.UniqueID = InventoryDocumentContextMenuInitializer.InventoryGenEntryAdjustment;
                oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_INVDOC_CONTEXT_MENU_RFP_ITEM");
                oCreationPackage.Enabled = true;
                // Count is read after each AddEx, so each entry's "Count + 1" is the next free
                // slot. For example, 5 existing entries put the first at 6 and the second at 7.
                oCreationPackage.Position = oMenuItem.SubMenus.Count + 1;
                oMenus.AddEx(oCreationPackage);

                oCreationPackage.Type = BoMenuType.mt_STRING;
                oCreationPackage.UniqueID = InventoryDocumentContextMenuInitializer.InventoryGexExitAdjustment;
                oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_INVDOC_CONTEXT_MENU_IIFP_ITEM");
                oCreationPackage.Enabled = true;
                oCreationPackage.Position = oMenuItem.SubMenus.Count + 1;
                oMenus.AddEx(oCreationPackage);
            }
            catch (Exception exception)
            {
            }
        }

        private void RemoveContexMenu()
        {

            MenuItem oMenuItem = GetApplication().Menus.Item("1280");
            // Matching UIDs are only collected while enumerating, and removal happens afterwards,
            // so the collection is not changed while it is being walked.
            IEnumerator enumerator = oMenuItem.SubMenus.GetEnumerator();
            List<string> toRemove = new List<string>();
            while (enumerator.MoveNext())
            {
                MenuItem tmpMenuItem = (MenuItem) enumerator.Current;
                if (tmpMenuItem.UID.Equals(InventoryDocumentContextMenuInitializer.InventoryGenEntryAdjustment))
                    toRemove.Add(InventoryDocumentContextMenuInitializer.InventoryGenEntryAdjustment);
                if (tmpMenuItem.UID.Equals(InventoryDocumentContextMenuInitializer.InventoryGexExitAdjustment))
                    toRemove.Add(InventoryDocumentContextMenuInitializer.InventoryGexExitAdjustment);
            }
            // When neither entry is present the list is empty and nothing is removed.
            foreach (string uid in toRemove)
                oMenuItem.SubMenus.RemoveEx(uid);
            

        }
    }
}
