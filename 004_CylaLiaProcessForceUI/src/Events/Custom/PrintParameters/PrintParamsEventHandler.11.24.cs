/*
 * Routes after-events for a print-parameters form: edit-report and choose-from-list events go to
 * PrintHandler with the form ID, while right-click, menu-click and form-data-add are overridden to
 * do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed on without ref, so PrintHandler cannot reassign the caller's
        /// variable.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent) => PrintHandler.OnEdit(FormUID, itemEvent);

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) => PrintHandler.OnChooseFromList(FormUID, itemEvent);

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
