/*
 * Builds the right-click menu for the maintenance order template form through one shared
 * ContextMenuManager. Before the menu opens, the manager is prepared, row-level entries are added
 * when the click lands on one of the listed matrices or grids, and the menu is then finalized.
 * After the click, the same manager handles the outcome. Both handlers release the form COM object
 * in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    using Core.UI.Events;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainOrdTmp")]
    internal class MaintenanceOrderTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// A single manager is created per handler instance, so the Before and After calls for one
        /// click share its state.
        /// </summary>
        private ContextMenuManager _contextMenuManager;

        public MaintenanceOrderTemplateContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events for every other form type pass through untouched.
            if (formTypeEx == "DORBEFEN_MainOrdTmp")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);

                    switch (eventInfo.ItemUID)
                    {
                        case "DORBEFEN_MOT1":
                        case "CheckMtx":
                        case "DORBEFEN_MOT6":
                        case "RouteTasks":
                        case "RouteCheck":
                        case "CurrMat":
                        case "CurrTools":
                        case "DORBEFEN_MOT3":
                        case "DORBEFEN_MOT4":
                        case "DORBEFEN_MOT5":
                            {
                                // The shared matrix collection is built lazily, on the first
                                // right-click over any listed item, and is reused after that.
                                if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                                Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                                break;
                            }
                        default:
                            break;
                    }

                    // Runs for every item on this form, including the default case, so the menu is
                    // always finalized.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MainOrdTmp")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    // Only delegates to the manager prepared in OnRightClickBefore.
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
