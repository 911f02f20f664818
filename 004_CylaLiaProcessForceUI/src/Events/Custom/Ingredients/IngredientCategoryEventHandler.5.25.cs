/*
 * Attaches a handler to one form type and overrides five of its before-event hooks without adding
 * any logic of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for forms of type "DORBEFEN_IdgCategory"; each override below only
    /// forwards to the base handling, so behaviour matches ApplicationItemEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so whatever the base call changes on it reaches the caller.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Code added above the base call would run before the inherited handling, and code added
        /// below it would run after.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Removing this call would skip the inherited handling for report editing on this form.
        /// </summary>
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }
    }
}
