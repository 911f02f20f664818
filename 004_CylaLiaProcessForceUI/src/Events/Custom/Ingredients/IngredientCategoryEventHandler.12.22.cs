/*
 * Keeps the matrix's left side collapsed on one form type through five after-event hooks: add,
 * update, delete, load and picker click. Each hook passes the event to the base class first, then
 * calls the shared helper with that form's UID.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Bound to the form type "DORBEFEN_IdgCategory"; each handler below re-collapses the left side of
    /// the matrix after an event that can redraw the form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Base handling runs first, so the collapse comes after it.
            base.OnFormDataAddAfter(FormUID, ref itemEvent);

            // The collapse is the last step, so nothing earlier in this handler can undo it.
            FormHelper.MinimizeLeftSideOfMatrix(FormUID);
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);

            FormHelper.MinimizeLeftSideOfMatrix(FormUID);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);

            FormHelper.MinimizeLeftSideOfMatrix(FormUID);
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);

            FormHelper.MinimizeLeftSideOfMatrix(FormUID);
        }

        /// <summary>
        /// A picker click ends with the same collapse as the data events.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);

            FormHelper.MinimizeLeftSideOfMatrix(FormUID);
        }
    }
}
