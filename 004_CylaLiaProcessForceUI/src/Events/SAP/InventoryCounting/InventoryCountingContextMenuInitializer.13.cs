/*
 * Builds the context menu for right-clicks on form type "1474000001". A ContextMenuManager created
 * once per handler goes through a fixed order: prepare the form, add the matrix entries, then
 * finalize the menu. The matrix collection is shared state that is built on first use.
 */
#pragma warning disable
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Processors.ApplicationEvents;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer() : base()
        {
            // One manager serves every right-click this handler receives, so state from
            // BeforeRightClickEx carries into CreationManager and FinalInitializeMenu in the same
            // call.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000001")
                {
                    Form form = eventInfo.CurrentForm;
                    this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    // The collection is built only on the first right-click; later calls reuse it.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // This runs after BeforeRightClickEx because it adds items through that
                    // manager's CreationManager, and FinalInitializeMenu runs last so it finishes
                    // the menu after every entry is added.
                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                    this._contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000001")
                {
                    var form = eventInfo.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
