/*
 * Handles before-events of the ingredient category form by overriding five ApplicationItemEvent
 * hooks, each of which passes the form ID and the by-reference event to its base implementation,
 * so behavior stays as the base defines it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients {
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; only events from that form type
    /// reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent {

        /// <summary>
        /// Code placed before the base call would see the event first; because itemEvent is passed
        /// by ref, changes made here reach both the base and the caller.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent) {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent) {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }
        
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent) {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent) {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }
    }
}
