/*
 * Defines an ApplicationItemEvent subclass whose five event overrides all have empty bodies, so
 * none of them does any work or calls the base implementation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Handlers;
using CylaLia.Core.UI.Events.StandardArgs;
using CylaLia.ProcessForce.API.Services.OIG;
using CylaLia.ProcessForce.UI.Events.Custom.Planning;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// An empty body leaves itemEvent untouched, so the caller reads back through the ref
        /// parameter exactly what it passed in; the other overrides behave the same way.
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
