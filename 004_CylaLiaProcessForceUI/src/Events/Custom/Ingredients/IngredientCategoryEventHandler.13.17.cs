/*
 * Handles item events for the form type named in the EnableEvent attribute. It overrides five
 * after-event callbacks of ApplicationItemEvent with empty bodies, so finished add, update,
 * delete, load and picker-click events run no extra logic here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Each override below is an after-event hook with an empty body; code added to one runs only
    /// for that event.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <inheritdoc/>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
