/*
 * Adds a delete-row entry under menu "1280" when the user right-clicks the grdBatches grid on the
 * batch selector form, and removes it again once the right-click finishes. The clicked row is kept
 * in a shared static field. PrBatchSelCMEHandler reads that field when the entry is clicked and
 * resets it afterward.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        internal static string delMenuUid = "DelRow";

        /// <summary>
        /// Row of the right-clicked grid line, where -1 means no row is recorded.
        /// </summary>
        internal static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                var form = eventInfo.CurrentForm;
                var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                var menuCreator = (SAPbouiCOM.MenuCreationParams)ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);
                // If the entry already exists, nothing is added and the stored row is left
                // unchanged.
                if (eventInfo.ItemUID == "grdBatches" && !menuItem.SubMenus.Exists(delMenuUid))
                {
                    menuCreator.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    menuCreator.UniqueID = delMenuUid;
                    menuCreator.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                    menuCreator.Position = menuItem.SubMenus.Count + 2;
                    menuCreator.Enabled = true;
                    menuItem.SubMenus.AddEx(menuCreator);
                    mxtMenuPosition = eventInfo.Row;

                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                var menuItem = ConnectionHolder.Application.Menus.Item("1280");

                if (menuItem.SubMenus.Exists(delMenuUid))
                {
                    // Because the entry is removed after every right-click on this form, it only
                    // appears when the grid itself was clicked.
                    menuItem.SubMenus.RemoveEx(delMenuUid);
                }
            }
        }
    }
}
