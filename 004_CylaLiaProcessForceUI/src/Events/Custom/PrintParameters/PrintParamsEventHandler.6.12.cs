/*
 * Subclasses ApplicationItemEvent and overrides five of its after-event item handlers with empty
 * bodies, so none of them calls the base implementation and each such event is taken here without
 * any action.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Controls;
using CylaLia.ProcessForce.UI.Creators.DI;
using CylaLia.ProcessForce.UI.Wrappers.Reports;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Reports;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [LogExtreme]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Neither focus handler reads the form ID or the event data.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
   

    
        /// <summary>
        /// Double clicks are handled the same as single clicks: the event is accepted and ignored.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
