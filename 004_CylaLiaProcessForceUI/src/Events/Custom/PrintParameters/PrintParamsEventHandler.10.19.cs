/*
 * Overrides five after-event handlers of the base item-event class (edit report, choose from list,
 * right click, menu click, form data add), and each one only forwards the form ID and event to the
 * base, so this class behaves like its base.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);


        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddAfter(FormUID, ref itemEvent);
        }
    }
}
