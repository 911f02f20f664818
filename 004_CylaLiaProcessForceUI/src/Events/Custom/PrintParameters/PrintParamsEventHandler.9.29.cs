/*
 * Passes the form's resize, key-down, menu-highlight, print and print-data after-events unchanged
 * to the ApplicationItemEvent base, so the only added behaviour is PostSharp logging around each
 * call.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Removing an override here leaves the inherited handler running without this class's logging.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region OnFormResizeAfter

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to the event reaches the
            // caller.
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        #endregion OnFormResizeAfter

        #region OnFormKeyDownAfter

        [Log]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        #endregion OnFormKeyDownAfter

        #region OnFormMenuHighLightAfter

        [Log]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        #endregion OnFormMenuHighLightAfter

        #region OnPrintAfter

        [Log]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }

        #endregion OnPrintAfter

        #region OnPrintDataAfter

        [Log]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Like the other handlers, this adds nothing beyond the logged base call.
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        #endregion OnPrintDataAfter
    }
}
