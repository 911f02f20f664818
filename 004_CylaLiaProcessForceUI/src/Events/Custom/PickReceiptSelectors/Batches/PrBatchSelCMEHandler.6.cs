/*
 * Deletes a batch row from the selector form when the delete context-menu entry is clicked, using
 * the row index that PrBatchSelCMInit recorded at right-click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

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
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Resetting to -1 after every menu click, not only the delete one, keeps a later click
            // from reusing a stale row.
            PrBatchSelCMInit.mxtMenuPosition = -1;
        }
    }
}
