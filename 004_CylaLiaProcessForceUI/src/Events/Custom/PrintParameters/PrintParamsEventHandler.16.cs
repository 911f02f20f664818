/*
 * Overrides five before-phase item event handlers of ApplicationItemEvent for SAP Business One
 * forms, each with an empty body, so no code here acts on these events.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {

        }

        /// <summary>
        /// The event arrives by reference, but none of these overrides reads or changes it.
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
