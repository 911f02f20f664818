/*
 * Adds a temporary delete-row entry to the context menu "1280" when the batch grid on this form is
 * right-clicked, and removes it again afterwards. When it adds the entry, it also stores the
 * clicked row. The two static fields are state shared with PrBatchSelCMEHandler, which compares
 * the clicked menu with delMenuUid, deletes the row at mxtMenuPosition, and then resets that value
 * to -1.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        /// <summary>
        /// Unique ID of the added entry; the click handler matches it to recognise a delete click.
        /// </summary>
        public static string delMenuUid;
        /// <summary>
        /// Grid row from the right-click that added the entry, or -1 when no row is recorded.
        /// </summary>
        public static int mxtMenuPosition;
        static PrBatchSelCMInit()
        {
            delMenuUid = "DelRow";
            mxtMenuPosition = -1;
        }


        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    var oForm = eventInfo.CurrentForm;
                    var ctMenu = ConnectionHolder.Application.Menus.Item("1280");
                    var menuCrP = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    // Added only for the grid and only when absent. The row is recorded only in
                    // this branch, so a right-click while the entry still exists keeps the earlier
                    // row.
                    if (eventInfo.ItemUID == "grdBatches" && !ctMenu.SubMenus.Exists(delMenuUid))
                    {
                        menuCrP.Type = BoMenuType.mt_STRING;
                        menuCrP.UniqueID = delMenuUid;
                        menuCrP.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // Placed after the existing entries, e.g. 5 submenus gives position 7.
                        menuCrP.Position = ctMenu.SubMenus.Count + 2;
                        menuCrP.Enabled = true;
                        ctMenu.SubMenus.AddEx(menuCrP);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
            catch (Exception e)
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
                    var ctMenu = ConnectionHolder.Application.Menus.Item("1280");

                    if (ctMenu.SubMenus.Exists(delMenuUid))
                    {
                        // Removing the entry lets the next right-click add it again and record a
                        // new row; otherwise the Exists check would skip both steps.
                        ctMenu.SubMenus.RemoveEx(delMenuUid);
                    }


                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
