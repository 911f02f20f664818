/*
 * Defines an item-event handler derived from ApplicationItemEvent whose lost-focus, combo-select,
 * click, double-click and matrix-link-pressed "before" overrides are all empty and never call the
 * base implementation.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The event arrives by ref, so code added to any of these bodies could change the
        /// PItemEvent that the caller sees afterwards.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
