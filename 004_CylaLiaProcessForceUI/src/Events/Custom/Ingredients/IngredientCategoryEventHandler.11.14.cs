/*
 * Reacts to close, resize, key-down, menu-highlight and print events of the category form, always
 * after the form has handled them, by handing each to IdgCategory; any event not overridden here
 * keeps ApplicationItemEvent's behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Ingredients;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; every override below forwards to
    /// the static IdgCategory logic without handling anything itself.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent arrives by ref but leaves by value, so IdgCategory cannot replace the
            // caller's itemEvent variable; the same holds for every forward below.
            IdgCategory.OnFormCloseAfter(FormUID, itemEvent);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IdgCategory.OnFormResizeAfter(FormUID, itemEvent);
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IdgCategory.OnFormKeyDownAfter(FormUID, itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IdgCategory.OnFormMenuHighLightAfter(FormUID, itemEvent);

        }
        /// <summary>
        /// The print event is routed the same way as the form events.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IdgCategory.OnPrintAfter(FormUID, itemEvent);
        }
    }
}
