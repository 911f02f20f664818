#pragma warning disable 109
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" form type; the overrides below only
    /// receive events raised by that form.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override is deliberately empty, so these events pass through with no added
        /// behaviour.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID,  ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataUpdateAfter(string FormUID,  ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataDeleteAfter(string FormUID,  ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataLoadAfter(string FormUID,  ref PItemEvent itemEvent)
        {
        }
        public override void OnPickerClickedAfter(string FormUID,  ref PItemEvent itemEvent)
        {
        }
    }
}
