/*
 * Handles context menu commands on the CT_BinAllocReceipt form's bin matrix before the click is
 * processed. An add-row command appends an empty bin allocation to the selected picked line of the
 * current document row. A delete command removes the allocation that matches the clicked matrix
 * row. Both commands then redraw the form from the in-memory allocation model and dispose of the
 * context menu, while the after-click hook does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    [EnableEvent("CT_BinAllocReceipt")]
    class PRBinAllocCtxMenuEHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    var rowNumber = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                    var uIAllocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                    // The entry goes to the picked line chosen by CurrentPosition and
                    // PickedCurrentPosition, and the matrix shows it only after ReloadForm redraws
                    // the form from this model.
                    uIAllocation.DocumentRows[uIAllocation.CurrentPosition].Picked[uIAllocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, uIAllocation);

                    // The menu is disposed only after the reload, so the form is rebuilt while the
                    // menu still exists.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    var rowNumber = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    var uIAllocation = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                    // Matrix rows start at 1 and the list starts at 0, so row 3 removes index 2; a
                    // row number above the list count skips the removal, but the form is still
                    // reloaded below.
                    if (uIAllocation.DocumentRows[uIAllocation.CurrentPosition].Picked[uIAllocation.PickedCurrentPosition].BinAllocations.Count >= rowNumber)
                    {
                        uIAllocation.DocumentRows[uIAllocation.CurrentPosition].Picked[uIAllocation.PickedCurrentPosition].BinAllocations.RemoveAt(rowNumber - 1);
                        // Update mode is set only when an entry was actually removed.
                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, uIAllocation);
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
