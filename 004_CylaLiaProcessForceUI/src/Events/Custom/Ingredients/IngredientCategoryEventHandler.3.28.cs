/*
 * Handles item events for the form type named in its attribute by overriding five before-event
 * hooks of ApplicationItemEvent; each override only forwards the form ID and the event, by
 * reference, to the base implementation, so behavior stays that of the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuItemSupport;
using CylaLia.Core.UI.Wrappers;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients

{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; without the attribute none of these
    /// overrides would receive events.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Since itemEvent is passed by ref, whatever the base implementation sets on it or
            // assigns to it reaches the caller unchanged.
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

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Same pass-through as the other overrides.
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }
    }
}
