using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the DORBEFEN_IdgCategory form type, so these overrides fire only for that
    /// screen.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [extreeme]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The empty bodies leave the event untouched, so the host's handling of it runs unchanged.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
