/*
 * Runs the delete-row entry that PrBatchSelCMInit adds to the batch selector form. Before the
 * click, it deletes the grid row that class recorded. After the click, it clears that row.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PReceiptBatchS")]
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
            // Runs unconditionally, so a later click cannot reuse a stale row.
            PrBatchSelCMInit.mxtMenuPosition = -1;
        }
    }
}
