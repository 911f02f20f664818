/*
 * Handles five after-event callbacks for print-parameter items. Each public override forwards the
 * form UID and the event by reference to a private method of matching name, which passes both
 * straight to the base ApplicationItemEvent implementation, so behaviour for every one of these
 * events stays that of the base class.
 */
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;



namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Only these after-phase handlers are overridden here; any other event keeps the
    /// ApplicationItemEvent implementation.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            onEditReportAfterInternal(FormUID,ref itemEvent);
        }
        private void onEditReportAfterInternal(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref through both layers, so any change the base handler makes
            // to it reaches the original caller.
            base.OnEditReportAfter(FormUID,ref itemEvent);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            onChooseFromListAfterInternal(FormUID,ref itemEvent);
        }
        private void onChooseFromListAfterInternal(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID,ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            onRightClickAfterInternal(FormUID,ref itemEvent);
        }
        private void onRightClickAfterInternal(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID,ref itemEvent);
        }
        
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            onMenuClickAfterInternal(FormUID,ref itemEvent);
        }

        private void onMenuClickAfterInternal(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID,ref itemEvent);
        }
        
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            onFormDataAddAfterInternal(FormUID,ref itemEvent);
        }

        private void onFormDataAddAfterInternal(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddAfter(FormUID,ref itemEvent);
        }

    }
}
