/*
 * Prepares the context menu for inventory opening balance forms (type 1474000005). The manager has
 * no items of its own, so the menu gets only the matrix entries added through the shared
 * MatrixContextMenuManager, whose static collection is built on first use. Errors are passed on to
 * the caller.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            // The manager is empty but still supplies the CreationManager for the matrix entries.
            _contextMenuManager = new ContextMenuManager();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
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
                // Unlike the counting and posting initializers, a failure here is rethrown with
                // its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// AfterRightClickEx is not called for this form type.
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
            catch (Exception ex)
            {
            }
        }
    }
}
