/*
 * Builds the right-click menu for the CT_BinAllocReceipt form through a ContextMenuManager held by
 * each handler instance. Before the click it prepares the menu, adds the matrix row entries only
 * when the click is on the mtxBins matrix, and then finalizes the menu. After the click it lets
 * the same manager finish its work.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation;

using System;
using SAPbouiCOM;
using global::CylaLia.Core.UI.Attributes;
using global::CylaLia.Core.UI.Events;
using global::CylaLia.Core.DI.Database;
using global::CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

[EnableEvent("CT_BinAllocReceipt")]
 internal class PRBinAllocCtxMenuInit : ApplicationRightClickEvent
{
	public PRBinAllocCtxMenuInit() : base()
	{
		// The before and after handlers use this single manager, so they work on the same menu
		// state.
		_contextMenuManager = new ContextMenuManager(false);
	}

	public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
	{
        try
        {
            if (formTypeEx == "CT_BinAllocReceipt")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                if (eventInfo.ItemUID == "mtxBins")
                {
                    // The shared matrix collection is initialized only once, on the first
                    // right-click that needs it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

               
                // Finalization runs for every right-click on this form, whether or not the click
                // was on the matrix.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        catch (Exception) { throw; }
    }

	public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
       {
           try
        {
            if (formTypeEx == "CT_BinAllocReceipt")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
        catch (Exception) { throw; }
    }
}
