/*
 * Declares an item-event handler enabled through an attribute and overrides five before-stage
 * hooks with empty bodies, so none of these hooks adds handling or calls the base versions.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {


        /// <summary>
        /// Each hook takes the event by ref, so code added here could change the event the caller
        /// sees afterwards.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }



        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


    }
}
