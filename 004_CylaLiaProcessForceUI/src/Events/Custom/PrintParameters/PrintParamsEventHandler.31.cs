/*
 * Derives from the core item-event base and overrides five before-event hooks with empty bodies,
 * so none of them calls the base implementation or changes the event it receives.
 */
using CylaLia.ProcessForce.UI.Enums;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect adds logging to the methods of this class, including these empty
    /// ones.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public PrintParamsEventHandler():base()
        {

        }
        /// <summary>
        /// Because itemEvent is passed by ref, code added to any of these hooks could replace the
        /// event the caller sees.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
