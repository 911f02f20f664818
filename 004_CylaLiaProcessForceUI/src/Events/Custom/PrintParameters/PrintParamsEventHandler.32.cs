/*
 * Overrides five "Before" item-event handlers of ApplicationItemEvent, and each one passes the
 * form ID and the event straight to the base implementation, so this class behaves like its base.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler: ApplicationItemEvent
    {
       /// <summary>
       /// The event is passed on by ref, so any change the base handler makes to it reaches the
       /// caller.
       /// </summary>
       public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
       {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
       }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);

        }

        /// <summary>
        /// Adds no combo-specific handling.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }
    }
}
