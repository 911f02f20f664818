/*
 * Handles menu clicks on the DORBEFEN_PReceiptBatchS form. Before a click on the DelRow entry, it
 * passes the current form and the row stored by PrBatchSelCMInit to
 * PickReceiptHelper.DeleteBatchRow. After any menu click, it resets that stored row.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMEHandler : ApplicationContextMenuEvent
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
            catch (Exception e)
            {
                
                throw;
            }
            
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Runs after every menu click, not only DelRow, so a row captured for an earlier
                // right-click is cleared to -1 until the next right-click on grdBatches records
                // one again.
                PrBatchSelCMInit.mxtMenuPosition = -1;
            }
            catch (Exception e)
            {
                
                throw;
            }
        }
    }
}
