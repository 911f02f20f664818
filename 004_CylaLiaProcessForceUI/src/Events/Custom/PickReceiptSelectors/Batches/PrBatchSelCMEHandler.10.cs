/*
 * Handles clicks on the batch selector form's context menu: the delete entry removes the grid row
 * that PrBatchSelCMInit recorded on right-click, and every click then clears that recorded row.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Extensions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;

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
            // -1 marks "no row"; clearing it after any click stops a later menu from reusing an
            // earlier row.
            PrBatchSelCMInit.mxtMenuPosition = -1;
        }
    }
}
