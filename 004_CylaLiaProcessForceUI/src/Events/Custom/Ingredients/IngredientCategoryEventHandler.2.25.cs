using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_IdgCategory" form type; the bodies are empty, so only the
    /// PostSharp log entry is produced.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Overriding still registers the before-event for logging, so calls to the base behaviour
        /// are replaced.
        /// </summary>
        [Log]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
