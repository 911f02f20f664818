/*
 * Enables a handler under the identifier in the EnableEvent attribute that overrides five
 * after-event callbacks (key down, got focus, lost focus, combo select, click); each only calls
 * the ApplicationItemEvent base method, so behaviour matches the base class.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed on by reference unchanged, so whatever the base method sets on it
        /// reaches the caller.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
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
