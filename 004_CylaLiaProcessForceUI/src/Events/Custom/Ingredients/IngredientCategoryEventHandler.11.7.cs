/*
 * Handles item events for one form type, picked out by the EnableEvent attribute, by overriding
 * five After hooks of ApplicationItemEvent. Each override only calls the base method with the same
 * form id and event, so behavior matches the base class until form-specific code is added.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to the "DORBEFEN_IdgCategory" form type.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")
    ]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed on by ref, so any change the base method makes reaches this
            // method's caller.
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Code added to any of these overrides should keep its base call, or the base handling
            // for that event is skipped.
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
    }
}
