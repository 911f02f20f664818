/*
 * Sends the after-stage add, update, delete, load and picker-click events of the form type named
 * in the EnableEvent attribute to one shared routine. Each override first lets the base class
 * handle the event, then passes the same form UID and the event, by reference, to OnFormOperation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom.Default;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    [ExtreemeLog]
    internal class IngredientCategoryEventHandler:ApplicationItemEvent
    {
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The base call runs first, so OnFormOperation sees the event after the default add
            // handling. The other four overrides keep this order.
            base.OnFormDataAddAfter(FormUID, ref itemEvent);
            OnFormOperation(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
            OnFormOperation(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
            OnFormOperation(FormUID, ref itemEvent);
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
            OnFormOperation(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
            OnFormOperation(FormUID, ref itemEvent);
        }
    }
}
