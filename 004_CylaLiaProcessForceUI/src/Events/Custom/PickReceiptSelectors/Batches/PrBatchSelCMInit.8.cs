/*
 * Adds a temporary delete-row entry under menu "1280" when the batches grid is right-clicked on
 * the batch selector form, and records the clicked row for PrBatchSelCMEHandler. The after-phase
 * of the same right-click removes the entry again. Both static fields are shared by every open
 * instance of the form.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// -1 means no row is recorded; PrBatchSelCMEHandler sets it back after each menu click.
        /// </summary>
        public static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {            
            try
            {                
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    var form = eventInfo.CurrentForm;
                    var oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MenuCreationParams oMenus = (MenuCreationParams) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                    // The Exists check keeps the entry from being added twice. If the entry
                    // already exists, the row below is not updated either.
                    if (eventInfo.ItemUID == "grdBatches" && !oMenuItem.SubMenus.Exists(delMenuUid))
                    {
                        oMenus.Type = BoMenuType.mt_STRING;
                        oMenus.UniqueID = delMenuUid;
                        oMenus.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // The position is two past the current sub-menu count, which puts the
                        // entry after the existing ones.
                        oMenus.Position = oMenuItem.SubMenus.Count + 2;
                        oMenus.Enabled = true;
                        oMenuItem.SubMenus.AddEx(oMenus);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
            catch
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
                    var oMenuItem = ConnectionHolder.Application.Menus.Item("1280");

                    // Right-clicks outside the grid add no entry, so removal only runs when the
                    // entry is present.
                    if (oMenuItem.SubMenus.Exists(delMenuUid))
                    {
                        oMenuItem.SubMenus.RemoveEx(delMenuUid);
                    }
                }
            }
            catch
            {
               throw;
            }
        }
    }
}
