/*
 * Applies Add and Delete commands from the matrix context menu on the bin allocation receipt form
 * to the in-memory allocation model. It then reloads the form from that model and disposes the
 * context menu. Edits target the bin-allocation list of the picked entry at PickedCurrentPosition,
 * inside the document row at CurrentPosition. Other menu events are ignored, and the after-click
 * hook does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    using Core.Connection;
    using ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
    
    [EnableEvent("CT_BinAllocReceipt")]
    internal class PRBinAllocCtxMenuEHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                var rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                var allocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);

                // A new empty bin allocation is appended at the end of the list, whichever row was
                // right-clicked.
                allocation
                    .DocumentRows[allocation.CurrentPosition]
                    .Picked[allocation.PickedCurrentPosition]
                    .BinAllocations.Add(new BinUIAllocationBins());
                PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, allocation);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                var allocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);

                // Matrix rows are 1-based, hence RemoveAt(rowNo - 1). The check needs Count to
                // exceed rowNo; with 3 entries, row 2 removes index 1, while row 3 fails the check
                // and nothing is removed.
                if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count > rowNo)
                {
                    allocation
                    .DocumentRows[allocation.CurrentPosition]
                    .Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAt(rowNo - 1);
                    // The form goes into update mode only when an entry was actually removed. The
                    // reload and dispose below run in either case.
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }


                PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, allocation);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
