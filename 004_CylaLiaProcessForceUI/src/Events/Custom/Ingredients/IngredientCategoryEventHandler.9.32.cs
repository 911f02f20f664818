/*
 * Handles the after-events for close, resize, key down, menu highlight and print on forms that the
 * EnableEvent attribute matches, and adds no behavior of its own. Each override passes the form id
 * and the event by reference straight to the ApplicationItemEvent base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to forms of type "DORBEFEN_IdgCategory"; changing the string
    /// detaches every override below from that form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any change the base makes to it reaches the caller;
        /// forwarding the same reference keeps that.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Key down is forwarded like the other events, so keys pressed on this form get only the
        /// base handling.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
    }
}
