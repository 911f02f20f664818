/*
 * Handles clicks on the row-delete context menu entry. Before the click it deletes the batch row
 * whose index the right-click handler stored in PrBatchSelCMInit.mxtMenuPosition. After the click
 * it clears that shared static, so a right-click must set it first.
 */
using System;
using CylaLia.Core;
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
            try
            {
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                {
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm,PrBatchSelCMInit.mxtMenuPosition);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // This runs after every menu click, not just the delete entry, so a later click
                // never reuses a stale row index.
                PrBatchSelCMInit.mxtMenuPosition = -1;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
