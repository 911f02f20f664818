/*
 * Subclasses ApplicationItemEvent and overrides five form before-events, each with an empty body,
 * so these events reach this handler and return without any action taken here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// FormUID and itemEvent stay unread and unchanged; itemEvent is passed by ref, so any
        /// change made here would reach the caller.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {  
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {  
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {    
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {    
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {    
        }
    }
}
