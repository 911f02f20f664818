/*
 * Adds a delete-row entry under menu 1280 when the user right-clicks the grdSerials grid on the
 * pick receipt serial selector form, and removes that entry again in the after handler. When the
 * entry is added, it also stores the clicked row in mxtMenuPosition, which the menu-click handler
 * reads to delete that row. Both fields are static, so every instance of this form shares them.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Support;
using CylaLia.Core.Translations;
using CylaLia.Core.UDO;
using CylaLia.Core.UDO.Document;
using CylaLia.Core.UDO.Document.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.UserObjectsMD;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    class PickReceiptSerialSelectorContextMenuInitializator : ApplicationRightClickEvent
    {
        /// <summary>
        /// UID of the added entry, which the menu-click handler compares against.
        /// </summary>
        internal static string delMenuUid = "DelRow";
        /// <summary>
        /// Row index from the last right-click that added the entry. It is reset to -1 after a menu
        /// click.
        /// </summary>
        internal static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptSerSel")
                {
                    var openedForm = eventInfo.CurrentForm;
                    var menuService = (SAPbouiCOM.MenuItem)(ConnectionHolder.Application.Menus.Item("1280"));
                    SAPbouiCOM.MenuCreationParams myMenu = ((SAPbouiCOM.MenuCreationParams)(ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams)));

                    if (eventInfo.ItemUID == "grdSerials")
                    {
                        // The entry is added at most once. If it already exists, the row is not
                        // recorded either, so mxtMenuPosition keeps its earlier value.
                        if (!menuService.SubMenus.Exists(delMenuUid))
                        {
                            myMenu.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                            myMenu.UniqueID = delMenuUid;
                            myMenu.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                            // Places the entry two past the current submenu count. For example,
                            // with 4 existing submenus it gets position 6.
                            myMenu.Position = (menuService.SubMenus.Count + 2);
                            myMenu.Enabled = true;
                            menuService.SubMenus.AddEx(myMenu);
                            mxtMenuPosition = eventInfo.Row;
                        }
                    }

                }
            }
            catch (Exception ex)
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
                    var menuService = (SAPbouiCOM.MenuItem)(ConnectionHolder.Application.Menus.Item("1280"));
                    if (menuService.SubMenus.Exists(delMenuUid))
                    {
                        // Because the entry is removed here, the next right-click starts without
                        // it, so the Exists check in the before handler passes and the row is
                        // recorded again.
                        menuService.SubMenus.RemoveEx(delMenuUid);
                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
