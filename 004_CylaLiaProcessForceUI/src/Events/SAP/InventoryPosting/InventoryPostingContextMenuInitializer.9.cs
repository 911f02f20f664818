/*
 * Prepares the context menu for inventory posting forms (type 1474000006). The manager has no
 * items of its own, so the menu gets only the matrix entries added through the shared
 * MatrixContextMenuManager, whose static collection is built on first use. Failures are traced
 * with a message that names the form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    internal class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryPostingContextMenuInitializer()
        {
            // The manager is empty but still supplies the CreationManager for the matrix entries.
            _contextMenuManager = new ContextMenuManager();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000006")
                {
                    var form = eventInfo.CurrentForm;

                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception ex)
            {
                // The exception is traced together with a fixed prefix and then swallowed, so the
                // right-click goes on.
                System.Diagnostics.Trace.TraceError("Inventory posting context menu initialization failed: " + ex);
            }
        }

        /// <summary>
        /// AfterRightClickEx is not called for this form type.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000006")
                {
                    var form = eventInfo.CurrentForm;
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
