/*
 * Handles item events for the form named in the attribute; after key-down, focus gain, focus loss,
 * combo selection and click, it only calls EnableThreadCulture.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override ignores FormUID and itemEvent, so the culture call is its whole effect.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.EnableThreadCulture();
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.EnableThreadCulture();
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.EnableThreadCulture();
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.EnableThreadCulture();
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.EnableThreadCulture();
        }
    }
}
