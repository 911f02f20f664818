/*
 * Overrides five pre-event item hooks for the item registered through the EnableEvent attribute.
 * Each override passes FormUID and the itemEvent reference straight to the base class, so
 * behaviour stays that of ApplicationItemEvent and the only addition is the ExtremeLog attribute
 * on each override.
 */
using CylaLia.ProcessForce.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Reports;
using PostSharp.Aspects.Internals;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [ExtremeLog]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to it reaches the caller.
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Omitting this base call would skip ApplicationItemEvent's own handling of matrix
            // link presses.
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }
    }
}
