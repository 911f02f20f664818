/*
 * Overrides five before-event callbacks of ApplicationItemEvent with empty bodies, so none of them
 * calls the base implementation or alters the event passed by ref.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;
using CylaLia.Kernel.Logging;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeDebug]
    class PrintParamsEventHandler : ApplicationItemEvent
    {


        public PrintParamsEventHandler() : base() { }

        /// <summary>
        /// This override does not call base, so any handling the base class gives to item presses
        /// does not run here.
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

        /// <summary>
        /// Combo selection is handled the same way: itemEvent goes back to the caller as it
        /// arrived.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
