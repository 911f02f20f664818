/*
 * Registers a handler for the event identifier named in its attribute and overrides five
 * before-events with empty bodies, so each call only passes through PostSharp's logging aspect and
 * leaves itemEvent unchanged.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The same Log aspect sits on every override below, tracing entry and exit of each call.
        /// </summary>
        [Log]
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
