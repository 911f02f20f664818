using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; every override below runs only for
    /// events raised on that form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty bodies leave the base behaviour unchanged; the PostSharp Log aspect only traces
        /// entry and exit.
        /// </summary>
        [Log()]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log()]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log()]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log()]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log()]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
