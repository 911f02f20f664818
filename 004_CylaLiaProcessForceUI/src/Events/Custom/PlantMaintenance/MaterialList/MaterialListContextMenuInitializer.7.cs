/*
 * Builds the right-click menu for the material list form. Before the click, a shared
 * ContextMenuManager is prepared. Matrix row entries are added only when the click lands on the
 * DORBEFEN_MLT1 matrix, and then the menu is finalized. After the click, the manager's after step
 * runs. Both handlers ignore other form types and release the event's form reference when they
 * finish.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]

    partial class MaterialListContextMenuInitializer : ApplicationRightClickEvent
    {
        public MaterialListContextMenuInitializer()
        {
            // A single manager per initializer instance is shared by both handlers, so whatever
            // the before step sets up is available to AfterRightClickEx.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MatList")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    // Runs first for every item; the matrix entries below are created through this
                    // manager's CreationManager, and FinalInitializeMenu runs last.
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                    switch (eventInfo.ItemUID)
                    {
                        // Row add/delete entries are offered only on the DORBEFEN_MLT1 matrix; other
                        // items get just the base menu.
                        case "DORBEFEN_MLT1":
                           {
                                // The static matrix collection is built on the first matrix
                                // right-click and reused afterwards.
                                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                                {
                                    MatrixContextMenuManager.InitializeMatrixCollection();
                                }

                                MatrixContextMenuManager.
                                    InitializeContextMenuEx(formTypeEx, eventInfo,
                                        _contextMenuManager.CreationManager);
                            }
                            break;

                        default:
                            break;
                    }
                    
                    // Runs for every item, so clicks outside the matrix still get the finalized
                    // base menu.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// The after step needs no item check; it only hands the form to the manager and releases
        /// it.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MatList")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
