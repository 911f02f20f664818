/*
 * Deletes a row from the batch grid on the DORBEFEN_PReceiptBatchS form when the user picks the
 * delete entry that PrBatchSelCMInit adds to the context menu. It deletes the row PrBatchSelCMInit
 * recorded at right-click, then clears that record to -1 after the menu click.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
            }
            catch (Exception) { throw; }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // This runs after every menu click, not only the delete entry, so a recorded row
                // is not reused later.
                PrBatchSelCMInit.mxtMenuPosition = -1;
            }
            catch (Exception) { throw; }
        }
    }
}
