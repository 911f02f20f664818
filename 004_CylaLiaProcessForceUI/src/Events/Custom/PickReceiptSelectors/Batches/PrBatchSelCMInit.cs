/*
 * Adds a temporary delete entry under the application menu with ID "1280" when the batch grid of
 * the batch selector form is right-clicked, and removes it once the right-click finishes. The
 * clicked row goes into the shared static mxtMenuPosition. PrBatchSelCMEHandler matches the click
 * against delMenuUid, deletes that row and resets the value to -1.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        public static string delMenuUid = "DelRow";
        public static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                var frm = eventInfo.CurrentForm;

                MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");

                MenuCreationParams menuCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                // The Exists check stops a duplicate entry from being added if the earlier removal
                // did not run. Right-clicks on other items add nothing and leave the stored row
                // unchanged.
                if (eventInfo.ItemUID == "grdBatches" && !menuItem.SubMenus.Exists(delMenuUid))
                {
                    menuCreationParams.Type = BoMenuType.mt_STRING;
                    menuCreationParams.UniqueID = delMenuUid;
                    menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                    // Count + 2 asks for a slot past the existing submenus; with 5 submenus the
                    // entry is requested at position 7.
                    menuCreationParams.Position = menuItem.SubMenus.Count + 2;
                    menuCreationParams.Enabled = true;

                    menuItem.SubMenus.AddEx(menuCreationParams);

                    mxtMenuPosition = eventInfo.Row;
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                MenuItem delMenu = ConnectionHolder.Application.Menus.Item("1280");

                if (delMenu.SubMenus.Exists(delMenuUid))
                {
                    delMenu.SubMenus.RemoveEx(delMenuUid);
                }
            }
        }

    }
}
