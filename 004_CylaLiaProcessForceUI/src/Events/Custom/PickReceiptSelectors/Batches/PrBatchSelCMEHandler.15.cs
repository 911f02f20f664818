/*
 * Deletes a row from the batch grid when the user clicks the delete entry that PrBatchSelCMInit
 * adds to the context menu. The row index comes from the static PrBatchSelCMInit.mxtMenuPosition,
 * which was recorded at right-click time, and it is reset to -1 after each menu click this handler
 * receives.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                {
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The reset stops a row recorded for one right-click from being used again by a
                // later menu click.
                PrBatchSelCMInit.mxtMenuPosition = -1;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
