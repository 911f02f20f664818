/*
 * Handles a click on the batch selector form's context menu. Before the click is processed, the
 * delete entry removes the batch row recorded at right-click by PrBatchSelCMInit.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Runs after any menu click, so a later click cannot reuse a stale row index.
            PrBatchSelCMInit.mxtMenuPosition = -1;
        }
    }
}
