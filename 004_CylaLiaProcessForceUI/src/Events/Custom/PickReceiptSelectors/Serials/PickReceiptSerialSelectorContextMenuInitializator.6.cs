/*
 * Adds a temporary delete entry under menu "1280" when the serial grid of the serial selector form
 * is right-clicked, and removes it again in the after handler. The clicked row goes into the
 * shared static mxtMenuPosition, which the click handler passes to
 * PickReceiptHelper.DeleteSerialRow and then resets.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    internal partial class PickReceiptSerialSelectorContextMenuInitializator : ApplicationRightClickEvent
    {
        //Context Menu Add Delete Button
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Both handlers check the form type themselves, so right-clicks on other forms leave
            // the menu untouched.
            if (formTypeEx == "DORBEFEN_PReceiptSerSel")
            {
                Form form = eventInfo.CurrentForm;

                var oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams oCreationPackage = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                // Only right-clicks on grdSerials add the entry.
                if (eventInfo.ItemUID == "grdSerials")
                {
                    // The row is recorded only when the entry is newly added; if it already
                    // exists, mxtMenuPosition keeps its earlier value.
                    if (!oMenuItem.SubMenus.Exists(delMenuUid))
                    {
                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = delMenuUid;
                        oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // Two past the current submenu count, e.g. with 5 existing submenus the
                        // entry is placed at 7.
                        oCreationPackage.Position = oMenuItem.SubMenus.Count + 2;
                        oCreationPackage.Enabled = true;
                        oMenuItem.SubMenus.AddEx(oCreationPackage);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptSerSel")
            {
                var oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                // The Exists check skips removal when no entry was added, e.g. after a right-click
                // outside the grid.
                if (oMenuItem.SubMenus.Exists(delMenuUid))
                {
                    oMenuItem.SubMenus.RemoveEx(delMenuUid);
                }
            }
        }
        /// <summary>
        /// -1 means no row is recorded, the same value the click handler restores after each click.
        /// </summary>
        static PickReceiptSerialSelectorContextMenuInitializator()
        {
            delMenuUid = "DelRow";
            mxtMenuPosition = -1;
        }
    }
}
