/*
 * Ties a handler to the form type named in the attribute and overrides five event hooks with empty
 * bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override in this class has an empty body and never calls base, so the base class's
        /// handling of that event is skipped and nothing changes the event.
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
           
        }
    }
}
