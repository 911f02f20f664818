/*
 * Plugs into the application's item-event pipeline without adding behavior of its own: each of the
 * five before-event overrides forwards the same form ID and event reference to
 * ApplicationItemEvent, so results match the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Utils;
using PostSharp.Patterns.Diagnostics;
using SBOBaseLayer = CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The Category argument files logging for these handlers under the events category.
    /// </summary>
    [ExtremelyDetailedLogging(Category = LogCategories.Events)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent goes on by ref, so any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadBefore(FormUID, ref itemEvent);
        }
    }
}
