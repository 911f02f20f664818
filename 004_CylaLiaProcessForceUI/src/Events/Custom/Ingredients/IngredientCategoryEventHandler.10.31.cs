/*
 * Handles the after-phase of add, update, delete, load and picker-click events for one form type
 * by overriding the base item-event hooks with empty bodies, so no code of its own runs for these
 * events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the overrides below run only for
    /// that form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override leaves its body empty and does not call the base method, so any base
        /// behaviour for that event is skipped; the Extreme attribute sets the PostSharp logging
        /// level for calls.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Extreme]
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent) { }

        [PostSharp.Patterns.Diagnostics.Extreme]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent) { }

        [PostSharp.Patterns.Diagnostics.Extreme]
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent) { }


        [PostSharp.Patterns.Diagnostics.Extreme]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent) { }
        /// <summary>
        /// The picker-click hook follows the same empty pattern; itemEvent is passed by ref but
        /// left unchanged.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Extreme]
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent) { }


    }
}
