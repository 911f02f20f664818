/*
 * Handles the before-stage of menu clicks and of form data add, update, delete and load events by
 * passing each one straight to the ApplicationItemEvent base with the same form UID and event, so
 * every handler here behaves exactly as the base class does.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Compatibility;
using CylaLia.ProcessForce.Logging;
using SAPbouiCOM;
using SAPbobsCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.CP10;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeAOP]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
           base.OnMenuClickBefore(FormUID,ref itemEvent);            
        }
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
           base.OnFormDataAddBefore(FormUID, ref itemEvent);            
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
           base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Delete is forwarded like the other events, with no extra check before it.
        /// </summary>
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
           base.OnFormDataDeleteBefore(FormUID, ref itemEvent);            
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
           base.OnFormDataLoadBefore(FormUID, ref itemEvent);            
        }
    }
}
