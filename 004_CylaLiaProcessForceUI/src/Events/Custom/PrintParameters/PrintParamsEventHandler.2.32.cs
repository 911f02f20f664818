/*
 * Derives from ApplicationItemEvent and overrides five before-event handlers with empty bodies, so
 * these events do nothing here and the base versions are not called.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each empty override ignores FormUID and returns itemEvent exactly as received, even
        /// though it is passed by reference.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
