/*
 * Subclasses ApplicationItemEvent and overrides five of its Before hooks, each with an empty body,
 * under an EnableEvent attribute that carries a string key.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, an override could replace the caller's event object;
        /// this empty body leaves it as it came.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
