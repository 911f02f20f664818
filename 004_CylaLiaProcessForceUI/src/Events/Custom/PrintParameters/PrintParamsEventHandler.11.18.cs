/*
 * Overrides five after-event hooks from ApplicationItemEvent with empty bodies that do not call
 * the base, so report-edit, choose-from-list, right-click, menu-click and form-data-add events do
 * nothing here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref item event is left unchanged, and FormUID is not read.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
