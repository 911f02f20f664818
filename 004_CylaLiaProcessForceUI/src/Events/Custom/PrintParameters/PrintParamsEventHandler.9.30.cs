/*
 * Overrides several after-event callbacks of ApplicationItemEvent; only the key-down callback does
 * anything, and it passes the event on to the base class.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Utils;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The switch holds only a default case, so a resize of any form does nothing here.
            switch (FormUID)
            {
                default:
                    break;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (FormUID)
            {
                default:
                    // Every form, whatever its FormUID, reaches this default and gets the base
                    // class's key-down handling with the same event reference.
                    base.OnFormKeyDownAfter(FormUID, ref itemEvent);
                    break;
            }
        }

        /// <summary>
        /// The empty body means a menu highlight is dropped, not passed to the base class.
        /// </summary>
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any FormUID falls to the empty default, so print events end here.
            switch (FormUID)
            {
                default:
                    break;
            }
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Print-data events are dropped for every form in the same way.
            switch (FormUID)
            {
                default:
                    break;
            }
        }
    }
}
