/*
 * Responds to five "before" item events for the item named in the EnableEvent attribute. Each
 * handler builds an IngredientUIManager for the event's form, calls UpdateCategory and disposes
 * the manager.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Controls;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every override here follows the same steps. The using declaration disposes the manager
        /// when the method returns, so each event gets its own manager.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using IngredientUIManager manager = new IngredientUIManager(FormUID);

            manager.UpdateCategory();
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using IngredientUIManager manager = new IngredientUIManager(FormUID);

            manager.UpdateCategory();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using IngredientUIManager manager = new IngredientUIManager(FormUID);

            manager.UpdateCategory();
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using IngredientUIManager manager = new IngredientUIManager(FormUID);

            manager.UpdateCategory();
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using IngredientUIManager manager = new IngredientUIManager(FormUID);

            // Form load is handled too, so UpdateCategory runs on each of these events using only
            // the form id.
            manager.UpdateCategory();
        }
    }
}
