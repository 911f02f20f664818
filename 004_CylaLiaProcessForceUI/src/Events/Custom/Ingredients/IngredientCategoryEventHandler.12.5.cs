using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_IdgCategory" form type; the aspects on the class apply to
    /// every member as well as the ones repeated on each method.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [ExtreemeLogAspect]
    [DebugLogAspect]
    [WarningLogAspect]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every override here has an empty body, so only the aspect attributes do anything on
        /// these after-events, and itemEvent is never modified.
        /// </summary>
        [DebugLogAspect]
        [WarningLogAspect]
        [ExtreemeLogAspect]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [DebugLogAspect]
        [ExtreemeLogAspect]
        [WarningLogAspect]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [DebugLogAspect]
        [ExtreemeLogAspect]
        [WarningLogAspect]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [DebugLogAspect]
        [WarningLogAspect]
        [ExtreemeLogAspect]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [DebugLogAspect]
        [ExtreemeLogAspect]
        [WarningLogAspect]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
