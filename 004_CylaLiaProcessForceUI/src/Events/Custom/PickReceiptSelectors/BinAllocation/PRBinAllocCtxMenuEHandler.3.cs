/*
 * Handles the Add and Delete entries of the bin matrix context menu on the CT_BinAllocReceipt form
 * by editing the in-memory allocation model, not the matrix itself. Each branch gets the form's
 * BinUIAllocation from PickReceiptBinController and changes the bin list of the picked line chosen
 * by CurrentPosition and PickedCurrentPosition. It then reloads the form from that model and
 * disposes the context menu. All the work happens before the click is processed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    [EnableEvent("CT_BinAllocReceipt")]
    class PRBinAllocCtxMenuEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        int matrixId = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                        BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                        // Appends an empty bin entry to the selected picked line. The matrix only
                        // shows it after the reload below.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, allocation);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        int rowNum = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                        BinUIAllocation allocationDel = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                        if (allocationDel.DocumentRows[allocationDel.CurrentPosition].Picked[allocationDel.PickedCurrentPosition].BinAllocations.Count > rowNum)
                        {
                            // The matrix row number is 1-based and the list is 0-based, so row 2
                            // removes index 1. Removal needs the count to exceed the row number,
                            // so with 3 bins row 2 is removed but row 3 is left as it is.
                            allocationDel.DocumentRows[allocationDel.CurrentPosition].Picked[allocationDel.PickedCurrentPosition].BinAllocations.RemoveAt(rowNum - 1);
                            // Update mode marks the form as changed after a bin is removed. The
                            // Add branch does not set it.
                            menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, allocationDel);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
