/*
 * Deletes a batch row on the pick-receipt batch selector form when its context-menu delete entry
 * is chosen. The row index comes from a static field that PrBatchSelCMInit sets on right-click, so
 * the right-click must happen before the click. After any menu click on the form, that field is
 * reset to -1.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {           
            try
            {                
                // Only the delete entry acts here; other menu clicks on the form pass through
                // unchanged.
                if (menuEvent.MenuUID == PrBatchSelCMInit.delMenuUid)
                {                   
                    PickReceiptHelper.DeleteBatchRow(menuEvent.CurrentForm, PrBatchSelCMInit.mxtMenuPosition);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The reset runs for every menu click, so a later delete cannot reuse a row
                // recorded by an earlier right-click.
                PrBatchSelCMInit.mxtMenuPosition = -1;                
            }
            catch
            {
                throw;
            }
        }
    }
}
