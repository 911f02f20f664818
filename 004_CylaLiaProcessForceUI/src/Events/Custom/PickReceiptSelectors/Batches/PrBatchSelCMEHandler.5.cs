/*
 * Handles clicks on the batch-selection form's context menu. Before a click on the delete entry,
 * it deletes the batch row that was stored when the menu opened. After any click, it clears that
 * stored row.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SCG.PostSharp;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent(PickReceiptHelper.FORM_TYPE_PR_SELB)]
    internal class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        #region Public Methods and Operators

        [Diagnose]
        [ApplyPFLogger]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
            {
                PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
            }
        }

        [Diagnose]
        [ApplyPFLogger]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Runs after every menu click, not only the delete entry, so the shared row returns to
            // -1 until the next right-click stores one.
            PrBatchSelCMInit.mxtMenuPosition = -1;
        }

        #endregion
    }
}
