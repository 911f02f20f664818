/*
 * Handles item events for one form type by overriding five after-event hooks of
 * ApplicationItemEvent; each override only passes the form ID and the event to the base
 * implementation, so behaviour matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms are not
    /// routed here.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base method makes to it is seen by
            // this method's caller.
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
            // Printing likewise adds nothing beyond the base call.
            base.OnPrintAfter(FormUID, ref itemEvent);
        }



    }
}
