/*
 * Binds the class to the key given in its attribute and overrides five before-event hooks with
 * empty bodies, so none of these events does any work in this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, but no override here changes it, so callers see it exactly
        /// as they passed it.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
