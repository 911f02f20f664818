/*
 * Handles clicks on the delete-row context menu entry of the batch selection form. When the
 * clicked menu UID matches the one PrBatchSelCMInit registers, the grid row stored at right-click
 * time is deleted before the click is processed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
            {
                

                PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);

                return;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The stored row is cleared after every menu click routed here for this form, so a
            // later delete cannot act on a stale position.
            PrBatchSelCMInit.mxtMenuPosition = -1;
        }
    }
}
