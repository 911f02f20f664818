using CylaLia.Core;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// This handler keeps no state of its own; every override only forwards the form UID and event
    /// data to a method inherited from ApplicationItemEvent, so the open and active bookkeeping
    /// lives in the base class.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        // Summary:
        //     Occurs after the form started to be visible.
        //
        // Parameters:
        //   FormUID:
        //     Form UID on which this event occurred.
        //
        //   ItemEvent:
        //     Item event data structure
        //
        /// <summary>
        /// Occurs after the form started to be visible.
        /// </summary>
        /// <param name="FormUID">Form UID on which this event occurred.</param>
        /// <param name="itemEvent">Item event data structure</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Recording the form as loaded happens in the after-event, once the form has started
            // to be visible, not before it exists.
            SetFormLoaded(FormUID, itemEvent);
        }




        // Summary:
        //     Occurs after the form is unloaded.
        //
        // Parameters:
        //   FormUID:
        //     Form UID on which this event occurred.
        //
        //   ItemEvent:
        //     Item event data structure
        //
        /// <summary>
        /// Occurs after the form is unloaded.
        /// </summary>
        /// <param name="FormUID">Form UID on which this event occurred.</param>
        /// <param name="itemEvent">Item event data structure</param>
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This is the counterpart to SetFormLoaded and receives the same form UID, so the load
            // and unload records for one form match.
            SetFormUnLoaded(FormUID, itemEvent);

        }



        /// <summary>
        /// Occurs after a form is activated.
        /// </summary>
        /// <param name="FormUID">Form UID on which this event occurred.</param>
        /// <param name="itemEvent">Item event data structure</param>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SetFormActive(FormUID, itemEvent);
        }

        /// <summary>
        /// Occurs after a form is deactivated.
        /// </summary>
        /// <param name="FormUID">Form UID on which this event occurred.</param>
        /// <param name="itemEvent">Item event data structure</param>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This is the counterpart to SetFormActive for the same form UID.
            SetFormInActive(FormUID, itemEvent);
        }

        /// <summary>
        /// Occurs after the form is closed.
        /// </summary>
        /// <param name="FormUID">Form UID on which this event occurred.</param>
        /// <param name="itemEvent">Item event data structure</param>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Closing goes through CloseForm, which is a separate step from the unload handled
            // above.
            CloseForm(FormUID, itemEvent);
        }
    }
}
