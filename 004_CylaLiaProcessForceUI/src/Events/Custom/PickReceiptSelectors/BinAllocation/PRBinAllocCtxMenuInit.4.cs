/*
 * Builds the right-click menu for the CT_BinAllocReceipt form. Before the menu opens, one
 * ContextMenuManager prepares the form's menu. If the click was on the mtxBins matrix, the matrix
 * entries are added, and then the menu is finalised. After the click, the same manager runs its
 * after-click step on the form.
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
    class PRBinAllocCtxMenuInit : ApplicationRightClickEvent
    {
        public PRBinAllocCtxMenuInit()
            : base()
        {
            // The manager is created once for each handler instance and is shared by the
            // before-click and after-click paths.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "CT_BinAllocReceipt")
            {
                Form form = eventInfo.CurrentForm;
                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "mtxBins")
                {
                    // The shared matrix collection is set up lazily, only when its flag shows that
                    // it has not been initialised yet.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // Passing this manager's CreationManager puts the matrix entries into the menu
                    // that this manager is building.
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                }

                // Finalising runs for a right-click on any item of the form, not only on the
                // matrix.
                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "CT_BinAllocReceipt")
            {
                Form form = eventInfo.CurrentForm;
                this._contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
