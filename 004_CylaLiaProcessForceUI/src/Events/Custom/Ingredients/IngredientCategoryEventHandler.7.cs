using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Attaches this handler to the form type "DORBEFEN_IdgCategory"; the Log aspect records every
    /// override's calls, including the empty ones.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [Log()]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty overrides leave these before-events unhandled.
        /// </summary>
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only item press falls through to the base handling.
            base.OnItemPressedAfter(FormUID, ref itemEvent);
        }
    }
}
