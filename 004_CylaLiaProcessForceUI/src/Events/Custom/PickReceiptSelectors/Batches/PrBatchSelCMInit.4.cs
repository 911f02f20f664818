/*
 * Adds and removes a delete-row entry on menu "1280" around right-clicks on the batch grid of the
 * batch selection form. It records the clicked row in a static field, which PrBatchSelCMEHandler
 * reads when the entry is chosen and then resets.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMInit : ApplicationRightClickEvent
	{
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// Holds -1 when no row is recorded, and the grid row index after an entry has been added.
        /// </summary>
        public static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    Form pickAndReceiptForm = eventInfo.CurrentForm;
                    MenuItem pickAndReceiptMn = ConnectionHolder.Application.Menus.Item("1280");
                    MenuCreationParams contextMenu = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                    // The entry is only added once: if it already exists, the row is not
                    // re-recorded and the earlier value stays.
                    if (eventInfo.ItemUID == "grdBatches" && !pickAndReceiptMn.SubMenus.Exists(delMenuUid))
                    {
                        contextMenu.Type = BoMenuType.mt_STRING;
                        contextMenu.UniqueID = delMenuUid;
                        contextMenu.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // The entry is placed past the current submenu count, e.g. 5 existing
                        // submenus give position 7.
                        contextMenu.Position = pickAndReceiptMn.SubMenus.Count + 2;
                        contextMenu.Enabled = true;

                        pickAndReceiptMn.SubMenus.AddEx(contextMenu);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if(formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    MenuItem pickAndReceiptMn = ConnectionHolder.Application.Menus.Item("1280");
                    // The existence check means that a right-click which added no entry results in
                    // no removal.
                    if (pickAndReceiptMn.SubMenus.Exists(delMenuUid))
                    {
                        pickAndReceiptMn.SubMenus.RemoveEx(delMenuUid);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
