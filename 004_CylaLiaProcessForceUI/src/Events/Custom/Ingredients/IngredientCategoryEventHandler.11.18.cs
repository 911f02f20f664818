/*
 * Declares an event handler whose five after-event overrides each just forward their arguments to
 * ApplicationItemEvent, so behaviour stays the base class's while every override carries the
 * ExtremeLog attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The EnableEvent string is used exactly as written.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [ExtremeLog()]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref, so any change the base makes reaches the caller;
            // nothing here reads it.
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        [ExtremeLog()]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }

        [ExtremeLog()]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        [ExtremeLog()]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        [ExtremeLog()]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Logic added around this base call would affect only menu-click handling.
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
        
    }
}
