/*
 * Registers, via the EnableEvent attribute, a handler whose after-event overrides for key down,
 * focus gain and loss, combo selection and click each only forward to the ApplicationItemEvent
 * base, so its behaviour stays the base class's.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by ref, so any change the base makes to it reaches the caller.
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusAfter(FormUID, ref itemEvent);
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }
    }
}
