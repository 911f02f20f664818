/*
 * Adds and removes a row-delete entry in the right-click menu of the pick-receipt batch selection
 * form. Before a right-click on the batches grid, it adds the entry under menu "1280" and records
 * the clicked row in a shared static field. After the right-click, it removes the entry again.
 * PrBatchSelCMEHandler reads the stored row and menu ID to delete the row, then resets the row to
 * -1.
 */
using System;
using cfl = CylaLia.Core.UI.Events.Custom.Filters;
using ssc = SAPbouiCOM.SystemForm;
using pre = CylaLia.ProcessForce.UI.Events.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        /// <summary>
        /// Shared with PrBatchSelCMEHandler, which compares clicked menu IDs against this value.
        /// </summary>
        internal static string delMenuUid = "DelRow";
        /// <summary>
        /// -1 means no row is recorded. It is set only when the menu entry is added here.
        /// </summary>
        internal static int mxtMenuPosition = -1;
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                Form sForm = eventInfo.CurrentForm;
                MenuItem mnuItem = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams mnu = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);


                // The entry is added only for the batches grid and only once. If it already
                // exists, the recorded row keeps its earlier value.
                if (eventInfo.ItemUID == "grdBatches"
                    && !mnuItem.SubMenus.Exists(delMenuUid)
                    )
                {
                    mnu.Type = BoMenuType.mt_STRING;
                    mnu.UniqueID = delMenuUid;
                    mnu.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                    // This places the entry after the existing submenus. For example, with 5
                    // submenus it gets position 7.
                    mnu.Position = mnuItem.SubMenus.Count + 2;
                    mnu.Enabled = true;
                    mnuItem.SubMenus.AddEx(mnu);
                    mxtMenuPosition = eventInfo.Row;
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Removing the entry after each right-click means it appears only when the next
            // right-click lands on the grid.
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                MenuItem mnuItem = ConnectionHolder.Application.Menus.Item("1280");
                if (mnuItem.SubMenus.Exists(delMenuUid))
                    mnuItem.SubMenus.RemoveEx(delMenuUid);
            }
        }
    }
}
