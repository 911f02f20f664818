/*
 * Shows a temporary delete entry under menu "1280" when the user right-clicks the grdSerials item
 * on the DORBEFEN_PReceiptSerSel form. It records the clicked row in static fields that the click
 * handler reads to pick the row to delete. After the right-click, the entry is removed again.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    internal class PickReceiptSerialSelectorContextMenuInitializator : ApplicationRightClickEvent
    {
        /// <summary>
        /// The click handler compares the clicked menu UID against this value to recognise the
        /// delete entry.
        /// </summary>
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// Row of the last right-click on grdSerials, or -1 when no row is recorded; the click
        /// handler resets it to -1 after each click.
        /// </summary>
        public static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptSerSel")
            {
                var oForm = eventInfo.CurrentForm;
                MenuItem menuAdd = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams menuItem = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                if (eventInfo.ItemUID == "grdSerials")
                {
                    // If the entry already exists, it is not added again and the row is not
                    // re-recorded, so mxtMenuPosition keeps its earlier value.
                    if (!menuAdd.SubMenus.Exists(delMenuUid))
                    {
                        menuItem.Type = BoMenuType.mt_STRING;
                        menuItem.UniqueID = PickReceiptSerialSelectorContextMenuInitializator.delMenuUid;
                        menuItem.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // Placed two past the current count: with 5 submenus, it requests position
                        // 7.
                        menuItem.Position = (menuAdd.SubMenus.Count + 2);
                        menuItem.Enabled = true;
                        menuAdd.SubMenus.AddEx(menuItem);
                        mxtMenuPosition = eventInfo.Row;

                    }
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptSerSel")
            {
                MenuItem menuAdd = ConnectionHolder.Application.Menus.Item("1280");
                // The check is needed because the entry is only added for grdSerials right-clicks,
                // yet removal runs for any right-click on the form.
                if (menuAdd.SubMenus.Exists(delMenuUid))
                {
                    menuAdd.SubMenus.RemoveEx(delMenuUid);
                }
            }
        }
    }
}
