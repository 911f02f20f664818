/*
 * Overrides five "Before" item events of the base item event handler for the bound form. Each
 * override carries the Publish attribute from the logging namespace and passes its arguments
 * unchanged to the base implementation, adding no behavior of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type registered under "DORBEFEN_IdgCategory", so only item
    /// events from that form reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [CylaLia.Core.Logging.Publish]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base handler makes to it reaches
            // whoever raised the event.
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        [CylaLia.Core.Logging.Publish]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Removing this call would drop the base combo-select handling for this form.
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

        [CylaLia.Core.Logging.Publish]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        [CylaLia.Core.Logging.Publish]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        [CylaLia.Core.Logging.Publish]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This override only forwards to the base handler, like the others, and adds the
            // Publish attribute to this event.
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }
    }
}
