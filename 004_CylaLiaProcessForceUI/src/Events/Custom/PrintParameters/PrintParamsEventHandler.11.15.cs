/*
 * Overrides five after-event hooks of the item event base class with empty bodies, so edit-report,
 * choose-from-list, right-click, menu-click and form-data-add events do nothing here beyond
 * logging.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides calls base, so any behaviour the base class defines for these five
    /// events does not run for this handler.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region Overrides

        /// <summary>
        /// PostSharp's Log aspect still traces entry and exit of each empty override.
        /// </summary>
        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion Overrides
    }
}
