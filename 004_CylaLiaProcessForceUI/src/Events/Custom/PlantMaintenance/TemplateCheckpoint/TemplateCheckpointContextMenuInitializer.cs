/*
 * Builds the right-click menu for forms of type "DORBEFEN_TempCheck". Before the menu opens, the
 * shared manager prepares it, matrix entries are added when the click is on item "DORBEFEN_TCH1",
 * and the menu is finalized. After the click, the same manager handles the follow-up. Each handler
 * releases the form COM object even if a step throws.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.API;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint {

    [EnableEvent("DORBEFEN_TempCheck")]

    internal class TemplateCheckpointContextMenuInitializer : ApplicationRightClickEvent
    {
        public TemplateCheckpointContextMenuInitializer() {
            // One manager per initializer, shared by the before and after handlers.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(
            ref PContextMenuInfo eventInfo,
            bool BubbleEvent,
            string formTypeEx) {
            if (formTypeEx == "DORBEFEN_TempCheck") {
                var form = eventInfo.CurrentForm;
                try {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "DORBEFEN_TCH1") {
                        // The matrix collection is set up once, on the first right-click over the
                        // matrix item, and reused afterwards.
                        if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized) {
                            Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                        };
                        // Runs between BeforeRightClickEx and FinalInitializeMenu, so matrix
                        // entries are added before the menu is finalized.
                        Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    };

                    _contextMenuManager.FinalInitializeMenu(form);
                } finally {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(
            ref PContextMenuInfo eventInfo,
            bool BubbleEvent,
            string formTypeEx) {
            if (formTypeEx == "DORBEFEN_TempCheck") {
                var form = eventInfo.CurrentForm;
                try {
                    _contextMenuManager.AfterRightClickEx(form);
                } finally {
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
