/*
 * Handles item events for one form type by overriding five "before" callbacks of
 * ApplicationItemEvent. Each override passes its form ID and event straight to the base
 * implementation, so the form gets the base class's default handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; events of other form types never
    /// reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so the base call can change the event the caller sees;
        /// keeping that call keeps the default handling.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Like the other overrides, this adds no handling of its own beyond the base call.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }
        
    }
}
