/*
 * Ties an item-event handler to the key in the attribute below, and overrides five form, picker,
 * grid and item events with empty bodies, so none of them calls its base implementation and each
 * returns with itemEvent unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The key string is passed as written; nothing in this class reads it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <inheritdoc/>
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
