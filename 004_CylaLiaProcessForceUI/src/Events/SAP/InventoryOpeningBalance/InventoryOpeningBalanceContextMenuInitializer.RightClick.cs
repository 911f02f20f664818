/*
 * Prepares the right-click context menu for forms whose type string is 1474000005, working before
 * the menu opens. The handler keeps one context menu manager and, for each matching click, has it
 * handle the click on the current form. It then fills in matrix menu entries through the manager's
 * creation manager and finalises the menu for that form. A shared matrix collection is built on
 * first use. The after-click handler makes no changes.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.Contracts;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.Diagnostics;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.CylaLia;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [Log("T3", "More Detailed")]
    [Log("T4", "More Detailed")]
    [EnableEvent("1474000005")]
    partial class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Class used for handling context menu
        /// </summary>
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            // Created once in the constructor, so every right-click on this handler instance goes
            // through the same manager.
            _contextMenuManager = new ContextMenuManager(false);
        }

        /// <summary>
        /// Only the exact form type string is handled; right-clicks on any other form pass through
        /// without touching the menu.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    // The matrix collection is reached through the type rather than an instance,
                    // so it is built only on the first right-click that finds it uninitialised and
                    // is reused afterwards.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Passing the manager's own creation manager ties the matrix entries to the
                    // same manager that FinalInitializeMenu then completes for this form.
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(form);
     
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
            }

        /// <summary>
        /// For a matching form it only reads the current form and leaves the menu as it is.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
                {
                    var form = eventInfo.CurrentForm;

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
