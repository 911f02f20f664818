/*
 * Adds a temporary delete entry under menu "1280" when the user right-clicks the "grdBatches" grid
 * on the batch selector form, and removes that entry again in the after-right-click handler. When
 * the entry is added, the clicked row is stored in the static mxtMenuPosition.
 * PrBatchSelCMEHandler matches clicks on this entry through the shared delMenuUid, deletes the
 * stored row, and then resets that row to -1.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// The value -1 means no row is stored. It changes only when the entry is added here, and
        /// it is reset by the click handler.
        /// </summary>
        public static int mxtMenuPosition = -1;
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    MenuItem menus = ConnectionHolder.Application.Menus.Item("1280"); //Data
                    MenuCreationParams creationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    string itemUID = eventInfo.ItemUID;
                    // If the entry already exists, nothing is added and the row is not recorded
                    // for that right-click.
                    if (itemUID == "grdBatches" && !menus.SubMenus.Exists(delMenuUid))
                    {
                        creationParams.Type = BoMenuType.mt_STRING;
                        creationParams.UniqueID = delMenuUid;
                        creationParams.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // The entry is placed after the existing entries. For example, with 5
                        // submenus it goes at position 7.
                        creationParams.Position = menus.SubMenus.Count + 2;
                        creationParams.Enabled = true;
                        menus.SubMenus.AddEx(creationParams);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    var menus = ConnectionHolder.Application.Menus.Item("1280"); //Data
                    // The Exists check is needed because right-clicks on other items add nothing,
                    // so there may be no entry to remove.
                    if (menus.SubMenus.Exists(delMenuUid))
                    {
                        menus.SubMenus.RemoveEx(delMenuUid);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
