/*
 * Adds a delete-row entry to the context menu when the user right-clicks the batches grid on the
 * batch selector form, and records which row was clicked. After the right-click it removes the
 * entry again, so each right-click on the grid re-adds it and re-records the row. The recorded row
 * and the menu UID are static fields that PrBatchSelCMEHandler reads when the entry is clicked.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Mapping;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Formatters;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        public PrBatchSelCMInit()
        {
        }

        /// <summary>
        /// This is the UID the click handler compares against to tell its entry apart from other
        /// menu clicks.
        /// </summary>
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// A value of -1 means no row is recorded.
        /// </summary>
        public static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == PrBatchSelector.TypeEx)
                {
                    var form = eventInfo.CurrentForm;
                    // The entry is added under the menu with UID 1280, which serves as the context
                    // menu's parent.
                    var menus = ConnectionHolder.Application.Menus.Item("1280");

                    var oCreationParams = (MenuCreationParams) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    if (eventInfo.ItemUID == "grdBatches")
                        if (!menus.SubMenus.Exists(delMenuUid))
                        {
                            oCreationParams.Type = BoMenuType.mt_STRING;
                            oCreationParams.UniqueID = delMenuUid;
                            oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                            // The new entry goes two places past the current count, e.g. after the
                            // fourth existing item when there are four.
                            oCreationParams.Position = menus.SubMenus.Count+2;
                            oCreationParams.Enabled = true;

                            menus.SubMenus.AddEx(oCreationParams);
                            // The row is recorded only when the entry is newly added. If the entry
                            // already exists, the previous value stays.
                            mxtMenuPosition = eventInfo.Row;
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
                if (formTypeEx == PrBatchSelector.TypeEx)
                {
                    var menus = ConnectionHolder.Application.Menus.Item("1280");
                    // The existence check avoids calling RemoveEx on an entry that was never
                    // added, such as after right-clicking outside the grid.
                    if (menus.SubMenus.Exists(delMenuUid))
                        menus.SubMenus.RemoveEx(delMenuUid);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
