/*
 * Handles item events for a print-parameters form by overriding five "before" callbacks: item
 * pressed, key down, got focus, lost focus and combo select. Every override has an empty body, so
 * this class itself takes no action on them.
 */
using CylaLia.ProcessForce.UI.Events.Custom.PhysicalCount;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    /// <summary>
    /// Applies PostSharp's Log aspect at priority 1 to the class's methods.
    /// </summary>
    [Log(AttributePriority = 1)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {
        }

        /// <summary>
        /// Empty body: it leaves itemEvent unchanged, so nothing here alters or stops the press.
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
