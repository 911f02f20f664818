/*
 * Adds and removes bin allocation lines on the bin allocation receipt form through its matrix
 * context menu. The click is handled before the menu action runs. The selected document row and
 * picked line come from the allocation model's CurrentPosition and PickedCurrentPosition. After
 * the model changes, the form is rebuilt from it and the context menu is disposed.
 */
using CylaLia.Core.Common;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    [LogException(LogLevel.Warning)]
    [LogAttribute(LogLevel.Debug)]
    [EnableEvent("CT_BinAllocReceipt")]
    class PRBinAllocCtxMenuEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Add appends an empty bin entry to the selected picked line's BinAllocations,
                // then redraws the form from the modified model.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    var allocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, allocation);


                    // Returning here keeps the Delete check below from running for the same click.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    var allocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                    // The matrix row number is treated as 1-based, so RemoveAt uses rowNo-1; for
                    // example, with 3 entries and rowNo 2, entry index 1 is removed. The removal
                    // happens only when Count is greater than rowNo.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count>rowNo)
                    {
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAt(rowNo-1);
                        // Switching to update mode marks the form as changed after a removal.
                        menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                        // The form is reloaded whether or not an entry was removed.
                        PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, allocation);

                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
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



            }
            catch
            {
                throw;
            }
        }

    }
}
