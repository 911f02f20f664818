/*
 * Declares an ApplicationItemEvent subclass whose before-handlers for item press, key down, focus
 * gain, focus loss and combo select all have empty bodies, so none of these events does any work
 * here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{

    /// <summary>
    /// AttributeExclude set to true excludes this class from the Transaction attribute.
    /// </summary>
    [Transaction(AttributeExclude = true)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// Each override takes the form UID and the event by ref but leaves both unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
