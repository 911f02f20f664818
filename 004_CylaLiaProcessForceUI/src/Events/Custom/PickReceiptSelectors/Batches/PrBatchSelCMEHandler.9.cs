/*
 * Carries out the delete-row context menu entry on the batch selection form. The before-click
 * handler deletes the grid row that was recorded when the user right-clicked. The after-click
 * handler then clears that recorded row.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only the delete entry triggers a deletion. The row index comes from the static
                // that PrBatchSelCMInit set when it added the entry.
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Runs after any menu click, with no check of the menu ID, and resets the row to
                // -1 until a later right-click records one.
                PrBatchSelCMInit.mxtMenuPosition = -1;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
