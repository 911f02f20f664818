/*
 * On the batch selector form, right-clicking the batch grid adds a delete-row entry under menu
 * "1280" and stores the clicked row in the static mxtMenuPosition, which PrBatchSelCMEHandler
 * reads when that entry is clicked. The after-right-click handler removes the entry again, so it
 * never stays on the menu between right-clicks. The static constructor sets the entry ID and the
 * -1 no-row marker before either handler runs.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Extensions;
using CylaLia.Core.Translations;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal partial class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        static PrBatchSelCMInit()
        {
            delMenuUid = "DelRow";
            mxtMenuPosition = -1;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                var form = eventInfo.CurrentForm;
                MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams MenuCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                if (eventInfo.ItemUID == "grdBatches")
                {
                    // The row is stored only when the entry is newly added, so an entry left in
                    // place would keep the earlier row.
                    if (!menuItem.SubMenus.Exists(delMenuUid))
                    {
                        MenuCreationParams.Type = BoMenuType.mt_STRING;
                        MenuCreationParams.UniqueID = delMenuUid;
                        MenuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // With 5 existing submenus the entry is placed at position 7.
                        MenuCreationParams.Position = menuItem.SubMenus.Count + 2;
                        MenuCreationParams.Enabled = true;
                        menuItem.SubMenus.AddEx(MenuCreationParams);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");

                // The check skips removal when no entry was added, as after a right-click outside
                // the grid.
                if (menuItem.SubMenus.Exists(delMenuUid))
                {
                    menuItem.SubMenus.RemoveEx(delMenuUid);
                }
            }
        }
    }
}
