/*
 * Declares an event handler class whose five after-event overrides all have empty bodies, so the
 * class runs no code of its own when those events fire.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the empty overrides below take
    /// effect only for that form.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent {

        /// <summary>
        /// Each override takes the event by ref, so code added here could replace the event the
        /// caller sees afterwards; with empty bodies nothing is altered.
        /// </summary>
        public override void OnFormDataAddAfter(System.String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) {
        }

        public override void OnFormDataUpdateAfter(System.String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) {
        }

        public override void OnFormDataDeleteAfter(System.String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) {
        }

        public override void OnFormDataLoadAfter(System.String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) {
        }

        /// <summary>
        /// Picker clicks, like the data events above, pass through unchanged.
        /// </summary>
        public override void OnPickerClickedAfter(System.String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent) {
        }
    }
}
