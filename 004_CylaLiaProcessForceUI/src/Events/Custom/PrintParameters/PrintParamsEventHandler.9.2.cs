/*
 * Subclasses ApplicationItemEvent and overrides five after-event callbacks with empty bodies, so
 * edit-report, choose-from-list, right-click, menu-click and form-data-add events do nothing in
 * this handler.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Deleting any of these empty overrides would make that event run the ApplicationItemEvent
        /// implementation instead.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
