/*
 * Handles menu clicks on the batch-selection form. Before the delete-row entry runs, it deletes
 * the batch row that PrBatchSelCMInit stored on right-click. After any menu click, it resets that
 * shared row index to -1. A delete therefore depends on a right-click having recorded the row
 * first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        #region OnMenuClickBefore
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only the delete entry's UID triggers a deletion; other menu clicks pass through
                // untouched.
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);

            }
            catch (System.Exception ex)
            {
                // Bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }
        #endregion

        #region OnMenuClickAfter
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Clearing the index after every click means a later delete can only use a row
                // recorded by a fresh right-click.
                PrBatchSelCMInit.mxtMenuPosition = -1;
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        #endregion
    }
}
