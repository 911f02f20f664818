/*
 * Builds the right-click context menu for forms of type "DORBEFEN_MatList" through one
 * ContextMenuManager. Before the click it prepares the menu, adds matrix entries when the click
 * lands on item "DORBEFEN_MLT1", then finalizes the menu. After the click it passes the form to
 * AfterRightClickEx. Both handlers release the COM form they took from the event info.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// The same instance serves both the before and after handlers.
        /// </summary>
        protected ContextMenuManager _contextMenuManager;

        public MaterialListContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MatList")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    if (eventInfo.ItemUID == "DORBEFEN_MLT1")
                    {
                        // The static matrix collection is initialized on the first right-click
                        // over the matrix and reused afterwards.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // Runs whether or not the matrix branch added entries.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // Runs in finally so the COM form is released even when menu building throws.
                    Memory.ReleaseComObject(form);
                }
            }

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MatList")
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
