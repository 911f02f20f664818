/*
 * Handles item events for ingredient categories by deriving from ApplicationItemEvent and
 * overriding five "before" hooks: choose-from-list, right-click, menu click, form data add and
 * form data update. Each override passes the form UID and the event by reference to the base
 * implementation, so every hook behaves exactly as the base class does.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing itemEvent by ref lets any change the base makes reach the original caller.
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

       
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }
    }
}
