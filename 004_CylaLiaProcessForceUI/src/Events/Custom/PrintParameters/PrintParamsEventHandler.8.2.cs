/*
 * Overrides the after-stage form callbacks of ApplicationItemEvent for load, unload, activate,
 * deactivate and close, and every body is empty, so these events reach this class and have no
 * effect here.
 */
using CylaLia.Core.UI.Common;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Model;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.Sinks.NLog;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeLogging(30)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override gets the form UID and the event by reference, and none of them assigns to
        /// itemEvent, so the event passes on unchanged.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
  
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
                     
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
          

        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
