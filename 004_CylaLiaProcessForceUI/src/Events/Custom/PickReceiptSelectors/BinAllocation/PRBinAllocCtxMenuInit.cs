/*
 * Builds the right-click context menu for the bin allocation receipt form, one instance keeping a
 * ContextMenuManager across clicks. Before the menu opens, the manager prepares it. Matrix add and
 * delete entries are then registered only when the click lands on the bins matrix, after which the
 * menu is finalized. After the click, the manager's after-step runs for the same form.
 */
using CylaLia.Core.Common;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{

    [LogException(LogLevel.Warning)]
    [LogAttribute(LogLevel.Debug)]
    [EnableEvent("CT_BinAllocReceipt")]
    class PRBinAllocCtxMenuInit : ApplicationRightClickEvent
    {
        private ContextMenuManager _contextMenuManager;

        public PRBinAllocCtxMenuInit() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only the bin allocation receipt form type is handled; right-clicks on any other
                // form pass through untouched.
                if (formTypeEx == "CT_BinAllocReceipt")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    if (eventInfo.ItemUID == "mtxBins")
                    {
                        // The matrix collection is shared through a static flag, so it is
                        // initialized once on the first bins-matrix right-click.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();

                        }

                        MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo,
                                                                  _contextMenuManager.CreationManager);
                    }


                    // Finalizing runs for every right-click on this form, including clicks outside
                    // the matrix.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch
            {
                throw;
            }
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
            catch
            {
                throw;
            }
        }
    }
}
