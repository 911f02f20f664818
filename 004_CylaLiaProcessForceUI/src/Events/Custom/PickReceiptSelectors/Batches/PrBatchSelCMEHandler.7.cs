/*
 * Deletes a row from the batch grid when the user picks the delete entry that PrBatchSelCMInit
 * adds to the context menu. It uses the two static fields of PrBatchSelCMInit as shared state: the
 * entry's unique ID tells it which menu was clicked, and the stored row says which row to delete.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    using Core.UI.Attributes;
    using Core.UI.Events;

    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                {
                    // The row index was stored when the entry was added on right-click; -1 means
                    // no row is recorded.
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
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
                // Reset after every click this handler receives, so a later delete cannot reuse an
                // old row.
                PrBatchSelCMInit.mxtMenuPosition = -1;

            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
