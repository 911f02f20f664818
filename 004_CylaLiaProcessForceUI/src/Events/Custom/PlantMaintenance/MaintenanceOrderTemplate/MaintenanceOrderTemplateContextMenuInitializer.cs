/*
 * Builds the right-click menu for one form type through a single context menu manager. Before the
 * menu opens, it runs the manager's setup, adds matrix entries when the clicked item is one of the
 * listed item IDs, and then finalizes the menu. After the click, it passes the form back to the
 * same manager. Both handlers release the form COM object in a finally block, even if menu
 * handling throws.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    internal class MaintenanceOrderTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        public MaintenanceOrderTemplateContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Clicks on other form types fall through untouched.
            if (formTypeEx == "DORBEFEN_MainOrdTmp")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    // Setup runs first and finalizing runs last, so any matrix entries land
                    // between them.
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    switch (eventInfo.ItemUID)
                    {
                        case "DORBEFEN_MOT1":
                        case "DORBEFEN_MOT3":
                        case "DORBEFEN_MOT4":
                        case "DORBEFEN_MOT5":
                        case "DORBEFEN_MOT6":
                        case "RouteCheck":
                        case "RouteTasks":
                        case "CheckMtx":
                        case "CurrMat":
                        case "CurrTools":
                            // The matrix collection is built once on the first qualifying click
                            // and reused after that.
                            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            {
                                MatrixContextMenuManager.InitializeMatrixCollection();
                            }
                            // Passing the manager's creation manager puts the matrix entries into
                            // the menu being built here.
                            MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                            break;
                    }
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MainOrdTmp")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
        }
    }
}
