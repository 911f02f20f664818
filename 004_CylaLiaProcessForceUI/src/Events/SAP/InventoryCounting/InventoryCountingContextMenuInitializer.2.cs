/*
 * Builds the right-click menu for forms whose type equals the value given to EnableEvent. Before
 * the menu opens, the handler's own ContextMenuManager prepares the form. The shared matrix menu
 * collection is set up once. Matrix entries are then registered through the manager's
 * CreationManager, and the manager finalizes the menu. The after-click hook checks the same form
 * type but takes no further action.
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
    [Log]
    internal class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            // Each handler instance owns its own manager, which both right-click steps below
            // reuse.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000001")
                {
                    var currentForm = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(currentForm, eventInfo, null);
                    // The matrix collection is static and is built on the first right-click that
                    // needs it. Later right-clicks reuse it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(currentForm.TypeEx, eventInfo,
                        _contextMenuManager.CreationManager);
                    // Finalizing comes last, after the manager and the matrix helper have both
                    // processed the form.
                    _contextMenuManager.FinalInitializeMenu(currentForm);
                }
            }
            catch (Exception)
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
                    var currentForm = eventInfo.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
