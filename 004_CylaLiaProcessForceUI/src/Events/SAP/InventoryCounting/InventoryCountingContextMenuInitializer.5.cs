/*
 * Builds the context menu shown when the user right-clicks on form type 1474000001. Before the
 * menu opens, the handler's own ContextMenuManager prepares the form. The shared
 * MatrixContextMenuManager then adds its entries through that manager's CreationManager, and the
 * manager finalizes the menu last; entries added after finalizing would follow a different order.
 * Right-clicks on any other form type pass through untouched.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Created once in the constructor, so each right-click on this form type reuses the same
        /// manager.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        public InventoryCountingContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oform = null;

            try
            {
                if (formTypeEx == "1474000001")
                {
                    oform = eventInfo.CurrentForm;

                    _contextMenuManager.BeforeRightClickEx(oform, eventInfo);

                    // The matrix collection is static and shared, so it is built only on the first
                    // right-click and later calls skip that work.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenuEx(oform.TypeEx, eventInfo,
                                                                     _contextMenuManager.CreationManager);

                    _contextMenuManager.FinalInitializeMenu(oform);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oform = null;
            try
            {
                if (formTypeEx == "1474000001")
                {
                    oform = eventInfo.CurrentForm;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
