/*
 * Handles context-menu clicks on the batch selection form, sharing a static row position with
 * PrBatchSelCMInit. Before a click on the delete-row entry, it deletes the batch row recorded at
 * right-click. After any menu click, it resets that position to -1.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
	[EnableEvent("DORBEFEN_PReceiptBatchS")]
	class PrBatchSelCMEHandler : ApplicationContextMenuEvent
	{
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Other menu UIDs pass through with no action, leaving the stored row in place
                // until the after-click reset.
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                {
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                PrBatchSelCMInit.mxtMenuPosition = -1;
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
