/*
 * Handles context-menu clicks on the CT_BinAllocReceipt form before they run. An add-row click
 * appends an empty bin allocation to the currently selected picked row, and a delete click removes
 * one of its allocations. Both branches fetch the model from PickReceiptBinController, reload the
 * form from the edited model and then dispose the context menu. OnMenuClickAfter does nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation;

using System;
using SAPbouiCOM;
using global::CylaLia.Core.UI.Attributes;
using global::CylaLia.Core.UI.Events;
using global::CylaLia.Core.DI.Database;
using global::CylaLia.ProcessForce.UI.Events.Helpers;

using global::CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;


[EnableEvent("CT_BinAllocReceipt")]
class PRBinAllocCtxMenuEHandler : ApplicationContextMenuEvent
{

    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
       
         try
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                int rowNO = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                var uiModel = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                // The edited bin list belongs to the document row and picked row chosen by the
                // model's stored positions, so those positions must be valid indexes for the
                // form's model.
                var docRow = uiModel.DocumentRows[uiModel.CurrentPosition];
                var pickRow = docRow.Picked[uiModel.PickedCurrentPosition];
                pickRow.BinAllocations.Add(new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins());

                // Reloading redraws the form from the edited model so that the matrix shows the
                // new empty allocation row.
                PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, uiModel);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                int rowNO = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                var uiModel = PickReceiptBinController.GetUIAllocation(menuEvent.CurrentForm);
                var docRow = uiModel.DocumentRows[uiModel.CurrentPosition];
                var pickRow = docRow.Picked[uiModel.PickedCurrentPosition];

                // The matrix row number is turned into a list index by subtracting one, and
                // removal happens only when the list holds more entries than that row number. For
                // example, row 2 removes index 1 only when there are at least three allocations.
                if(pickRow.BinAllocations.Count > rowNO)
                {
                    pickRow.BinAllocations.RemoveAt(rowNO - 1);
                    // The form is put into update mode only when an allocation was actually
                    // removed.
                    menuEvent.CurrentForm.Mode=BoFormMode.fm_UPDATE_MODE;
                }
                PickReceiptBinController.ReloadForm(menuEvent.CurrentForm, uiModel);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
        catch (System.Exception) { throw; }
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
        
         try
        {
        }
        catch (System.Exception) { throw; }
    }
}
