/*
 * Adds extra entries to the right-click menu "1280" on forms of type "150" before the menu opens,
 * and removes them again once the right-click has been handled. The costing entry is added only
 * while the form is in OK mode. The three item entries are added only when
 * ItemMasterDataForm.ItemCodes holds a non-empty code for the clicked form, whose UID is then kept
 * in the static FormUid. Errors in either step go to the status bar instead of being thrown.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    [EnableEvent("150")]
    partial class ItemMasterDataContextMenuInitializer : ApplicationRightClickEvent
    {
        public ItemMasterDataContextMenuInitializer()
        {
        }

        /// <summary>
        /// Static and shared by all instances, so it holds the UID of the last form that got the
        /// item entries until another such right-click overwrites it.
        /// </summary>
        public static string FormUid = "";

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Any other form type leaves the menu unchanged.
            if (formTypeEx == "150")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                try
                {
                    // One params object is reused for every entry, and each block sets all its
                    // fields again before its AddEx call, so no value leaks from the previous
                    // entry.
                    MenuCreationParams menucreationparams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    SAPbouiCOM.Menus subMenus = menuItem.SubMenus;
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        menucreationparams.Type = BoMenuType.mt_STRING;
                        menucreationparams.UniqueID = "HdnItcCst";
                        menucreationparams.String = Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_DisplayItemCosting");
                        menucreationparams.Enabled = true;
                        // Count + 1 appends the entry at the end, so with 5 existing entries it
                        // goes to position 6. Each later entry reads Count afresh and lands after
                        // it.
                        menucreationparams.Position = menuItem.SubMenus.Count + 1;
                        subMenus.AddEx(menucreationparams);
                    }

                    // ContainsKey is tested first so the indexer is never used with a UID missing
                    // from the dictionary. A present but empty code also skips the three entries.
                    if (ItemMasterDataForm.ItemCodes.ContainsKey(eventInfo.FormUID) && !string.IsNullOrEmpty(ItemMasterDataForm.ItemCodes[eventInfo.FormUID]))
                    {
                        // Set only on this path, so right-clicks without an item code leave the
                        // previous value in place.
                        FormUid = eventInfo.FormUID;

                        menucreationparams.Type = BoMenuType.mt_STRING;
                        menucreationparams.UniqueID = ShowItemDetailsMenuId;
                        menucreationparams.String = Translation.GetTranslatedMessage("DORBEFEN_1_FORM_ITEM_MASTER");
                        menucreationparams.Enabled = true;
                        menucreationparams.Position = menuItem.SubMenus.Count + 1;
                        subMenus.AddEx(menucreationparams);

                        menucreationparams.Type = BoMenuType.mt_STRING;
                        menucreationparams.UniqueID = ShowBillOfMaterialsMenuId;
                        menucreationparams.String = Translation.GetTranslatedMessage("DORBEFEN_2_FORM_ITEM_MASTER");
                        menucreationparams.Enabled = true;
                        menucreationparams.Position = menuItem.SubMenus.Count + 1;
                        subMenus.AddEx(menucreationparams);

                        menucreationparams.Type = BoMenuType.mt_STRING;
                        menucreationparams.UniqueID = ShowSubstitutes;
                        // Here the menu ID itself serves as the translation key, unlike the two
                        // entries above.
                        menucreationparams.String = Translation.GetTranslatedMessage(ShowSubstitutes);
                        menucreationparams.Enabled = true;
                        menucreationparams.Position = menuItem.SubMenus.Count + 1;
                        subMenus.AddEx(menucreationparams);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown, so a failure leaves any entries added so far
                    // and shows a short error message.
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("An error occurred while context menu was initializing: {0}", ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                }
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "150")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                try
                {
                    MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");

                    // Each removal is guarded by Exists because the before step may have added
                    // none, some or all entries depending on form mode and item code.
                    if (menuItem.SubMenus.Exists("HdnItcCst"))
                    {
                        menuItem.SubMenus.RemoveEx("HdnItcCst");
                    }

                    if (menuItem.SubMenus.Exists(ShowItemDetailsMenuId))
                    {
                        menuItem.SubMenus.RemoveEx(ShowItemDetailsMenuId);
                    }

                    if (menuItem.SubMenus.Exists(ShowBillOfMaterialsMenuId))
                    {
                        menuItem.SubMenus.RemoveEx(ShowBillOfMaterialsMenuId);
                    }

                    if (menuItem.SubMenus.Exists(ShowSubstitutes))
                    {
                        menuItem.SubMenus.RemoveEx(ShowSubstitutes);
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("An error occurred while context menu was disposing: {0}", ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        /// <summary>
        /// Runs once per type before first use and sets FormUid to the same empty value its
        /// initializer already gives.
        /// </summary>
        static ItemMasterDataContextMenuInitializer()
        {
            FormUid = "";
        }
    }
}
