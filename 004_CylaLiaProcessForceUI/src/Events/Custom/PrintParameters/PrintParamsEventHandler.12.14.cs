using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.DataEvents;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Logs each handler call with its parameter values; every override below is traced this way
    /// without any explicit logging call.
    /// </summary>
    [ExtremeLogging(LevelOfDetails.Parameters)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fires after the parent form's data is updated; the form's own UID is passed, so only its
        /// print-variables window closes.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The base handler runs first, so the close always comes after the shared post-event
            // processing for this form.
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);

            // Close variable form when loaded form in update or updated mode
            PrintParameterHelper.CloseVariableForm(FormUID);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);

            // Close variable form when loaded form in delete mode
            PrintParameterHelper.CloseVariableForm(FormUID);
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);

            // Close variable form when loaded form in "ok" mode
            PrintParameterHelper.CloseVariableForm(FormUID);
        }

        /// <summary>
        /// Picking a value can change the data the print variables were set for, so the window is
        /// closed here too.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);

            // Close variable form when form loaded
            PrintParameterHelper.CloseVariableForm(FormUID);
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);

            // Close variable form when form loaded
            PrintParameterHelper.CloseVariableForm(FormUID);
        }
    }
}
