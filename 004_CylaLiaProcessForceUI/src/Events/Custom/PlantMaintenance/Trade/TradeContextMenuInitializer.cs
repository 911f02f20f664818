/*
 * Builds the right-click menu for the DORBEFEN_Trade form. Before the click, the context menu
 * manager prepares the menu, matrix entries are added when the click is on either of two matrix
 * items, and the menu is then finalized. After the click, the form goes back to the manager.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal class TradeContextMenuInitializer : ApplicationRightClickEvent
    {
        public TradeContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other form type pass through untouched.
            if (formTypeEx == "DORBEFEN_Trade")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "DORBEFEN_TRD1" || eventInfo.ItemUID == "DORBEFEN_TRD2")
                    {
                        // The shared matrix collection is built lazily, on the first right-click
                        // on either matrix.
                        if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            Helpers.MatrixContextMenuManager.InitializeMatrixCollection();

                        Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // Finalizing comes after the matrix entries so that they are part of the
                    // finished menu.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // Releasing in finally frees the COM form reference even when menu building
                    // throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Trade")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
