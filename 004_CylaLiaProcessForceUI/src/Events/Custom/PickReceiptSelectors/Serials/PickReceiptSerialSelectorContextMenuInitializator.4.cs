/*
 * Adds a temporary delete-row entry to menu "1280" when the "grdSerials" item of the
 * "DORBEFEN_PReceiptSerSel" form is right-clicked, and removes that entry again in the
 * after-right-click event. The entry's UID and the clicked row are kept in public static fields
 * that PickReceiptSerialSelectorContextMenuEventHandler reads. The entry must therefore be added
 * here before a click can delete anything, and -1 in the position field means no row is recorded.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    internal class PickReceiptSerialSelectorContextMenuInitializator : ApplicationRightClickEvent
    {
        /// <summary>
        /// The click handler compares menu UIDs against this value, so it must match the UniqueID
        /// given to the created entry.
        /// </summary>
        public static string delMenuUid = "DelRow";

        public static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptSerSel")
                {
                    var form = eventInfo.CurrentForm;
                    var currentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MenuCreationParams currentMenuParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    // The entry is added only for "grdSerials" and only if it is not already
                    // present, so a repeated right-click neither duplicates it nor overwrites the
                    // recorded row.
                    if (eventInfo.ItemUID == "grdSerials" && !currentMenu.SubMenus.Exists(delMenuUid))
                    {
                        currentMenuParams.Type = BoMenuType.mt_STRING;
                        currentMenuParams.UniqueID = delMenuUid;
                        currentMenuParams.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // The entry goes after the existing entries: with 5 submenus, it gets
                        // position 7.
                        currentMenuParams.Position = currentMenu.SubMenus.Count + 2;
                        currentMenuParams.Enabled = true;

                        currentMenu.SubMenus.AddEx(currentMenuParams);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptSerSel")
                {
                    MenuItem currentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // The check is needed because the entry exists only after a right-click on
                    // "grdSerials" has added it.
                    if (currentMenu.SubMenus.Exists(delMenuUid))
                        currentMenu.SubMenus.RemoveEx(delMenuUid);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
