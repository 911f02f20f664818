using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_IdgCategory" form. Each override below is empty, so the
    /// event reaches the handler and does nothing, and the base handling is skipped.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Tracing runs only when ExtremeLogsUIEnabled() returns true. The empty body stays, so
        /// removing the override would bring back the base delete handling.
        /// </summary>
        [ExtremelyVerbose(ConditionMethod = "ProcessForce.Common.ExtremeLogs.ExtremeLogsUIEnabled()")]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremelyVerbose(ConditionMethod = "ProcessForce.Common.ExtremeLogs.ExtremeLogsUIEnabled()")]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremelyVerbose(ConditionMethod = "ProcessForce.Common.ExtremeLogs.ExtremeLogsUIEnabled()")]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [ExtremelyVerbose(ConditionMethod = "ProcessForce.Common.ExtremeLogs.ExtremeLogsUIEnabled()")]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Unlike the others this is an After event, so the press has already been handled.
        /// </summary>
        [ExtremelyVerbose(ConditionMethod = "ProcessForce.Common.ExtremeLogs.ExtremeLogsUIEnabled()")]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
