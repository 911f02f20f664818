using CylaLia.Core.UI.Events;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Registers this handler only for the form type "DORBEFEN_IdgCategory"; events from other forms
    /// never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty overrides leave the base behaviour untouched, so saved, updated, deleted and
        /// loaded data and picker clicks keep the form's standard handling.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
