/*
 * Edits the bin list behind the bin allocation receipt form when the user picks Add or Delete from
 * the bins matrix context menu. Each edit lands in the model from PickReceiptBinController, and
 * then the form is reloaded from it. The bins edited are those of the selected picked entry of the
 * selected document row. Both branches close the context menu once the form has been rebuilt.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Factories;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    [EnableEvent("CT_BinAllocReceipt")]
    class PRBinAllocCtxMenuEHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // MatrixContextMenuManager turns the clicked menu entry into Add or Delete. Any
                // other entry falls through and nothing changes.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    var currentMatrixRowNumber = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    var uiAllocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                    // Appends an empty bin entry, so the new matrix row starts blank.
                    uiAllocation.DocumentRows[uiAllocation.CurrentPosition].Picked[uiAllocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    // Rebuilds the form from the model so the matrix shows the changed list.
                    PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, uiAllocation);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    var currentMatrixRowNumber = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    var uiAllocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                    // The matrix row number is 1-based, so it is shifted down by one on removal.
                    // For example, right-clicking row 2 with three bins removes list index 1.
                    if (uiAllocation.DocumentRows[uiAllocation.CurrentPosition].Picked[uiAllocation.PickedCurrentPosition].BinAllocations.Count > currentMatrixRowNumber)
                    {
                        uiAllocation.DocumentRows[uiAllocation.CurrentPosition].Picked[uiAllocation.PickedCurrentPosition].BinAllocations.RemoveAt(currentMatrixRowNumber - 1);
                        // Only a removal switches the form to update mode, and Add leaves the mode
                        // as it was.
                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    // Reloads even when nothing was removed, so the form is redrawn from the model
                    // either way.
                    PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, uiAllocation);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing after the click, because Add and Delete are fully handled before it.
        /// </summary>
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
