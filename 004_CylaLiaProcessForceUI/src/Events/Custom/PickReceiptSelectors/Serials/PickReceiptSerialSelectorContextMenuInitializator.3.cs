/*
 * Shows a translated delete entry in the right-click menu only when the user right-clicks the
 * serials grid of form type DORBEFEN_PReceiptSerSel, and records the clicked row in a static field
 * that the menu click handler reads and later resets; the entry is removed again once right-click
 * handling ends.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    internal class PickReceiptSerialSelectorContextMenuInitializator : ApplicationRightClickEvent
    {
        public static readonly string delMenuUid = "DelRow";
        /// <summary>
        /// Row index shared with the menu click handler; -1 means no row is recorded.
        /// </summary>
        public static  int mxtMenuPosition = -1;
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string  formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptSerSel")
            {
                var form = eventInfo.CurrentForm;
                MenuItem omenu = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams oCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                // Nothing is added or recorded when the entry already exists.
                if (eventInfo.ItemUID == "grdSerials" && !omenu.SubMenus.Exists(delMenuUid))
                {
                    oCreationParams.Type = BoMenuType.mt_STRING;
                    oCreationParams.UniqueID = delMenuUid;
                    oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                    // Places the entry after the existing items, e.g. 5 submenus gives position 7.
                    oCreationParams.Position = omenu.SubMenus.Count + 2;
                    oCreationParams.Enabled = true;
                    omenu.SubMenus.AddEx(oCreationParams);
                    mxtMenuPosition = eventInfo.Row;
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string  formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptSerSel")
            {
                MenuItem omenu = ConnectionHolder.Application.Menus.Item("1280");
                // Removed only if present, so the next right-click starts without the entry.
                if (omenu.SubMenus.Exists(delMenuUid))
                    omenu.SubMenus.RemoveEx(delMenuUid);
            }
        }

    }
}
