/*
 * Deletes a batch row from the pick-receipt batch selection form through a context menu. Before a
 * menu click with the delete entry's ID, it removes the grid row that PrBatchSelCMInit stored at
 * right-click time. After every menu click, it resets that stored row.
 */
using cfl = CylaLia.Core.UI.Events.Custom.Filters;
using ssc = SAPbouiCOM.SystemForm;
using pre = CylaLia.ProcessForce.UI.Events.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
            {
                PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This runs after any menu click on this form, not only the delete entry, so the
            // stored row never carries over to a later click.
            PrBatchSelCMInit.mxtMenuPosition = -1;
        }
    }
}
