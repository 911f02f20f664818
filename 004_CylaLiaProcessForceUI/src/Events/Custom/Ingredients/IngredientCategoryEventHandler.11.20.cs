using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Events.Interafaces;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients {
    /// <summary>
    /// Bound by form type: these handlers run only for events from forms of type DORBEFEN_IdgCategory,
    /// so every FormUID seen here belongs to that screen.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent {
        /// <summary>
        /// Runs after close, so the cached window entry is dropped once the form is gone.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent) {
            // Beginning of OnFormCloseAfter.
            WindowsManager.RemoveForm(itemEvent.FormUID);
            // End of OnFormCloseAfter.
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            // Beginning of OnFormResizeAfter.
            if (WindowsManager.IsInCache(itemEvent.FormUID))
            {
                // The cache check guards this lookup; a resize can reach a form not held in the
                // window cache, and like the key, menu and print handlers this one skips it.
                WindowsManager.Windows[itemEvent.FormUID].redrawGantt();
            }
            // End of OnFormResizeAfter.
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent) {
            // Beginning of OnFormKeyDownAfter.
            if (WindowsManager.IsInCache(itemEvent.FormUID))
            {
                WindowsManager.Windows[itemEvent.FormUID].keyDown(itemEvent.KeyCode);
            }
            // End of OnFormKeyDownAfter.
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent) {
            // Beginning of OnFormMenuHighLightAfter.
            if (WindowsManager.IsInCache(itemEvent.FormUID))
            {
                WindowsManager.Windows[itemEvent.FormUID].toggleButtons(false);
            }
            // End of OnFormMenuHighLightAfter.
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent) {
            // Beginning of OnPrintAfter.
            if (WindowsManager.IsInCache(itemEvent.FormUID))
            {
                WindowsManager.Windows[itemEvent.FormUID].redrawGantt();
            }
            // End of OnPrintAfter.
        }
    }
}
