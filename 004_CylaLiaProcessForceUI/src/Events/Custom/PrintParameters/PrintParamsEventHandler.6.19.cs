/*
 * Handles a print-parameters form's item events by overriding five "before" hooks of
 * ApplicationItemEvent; each override passes the form UID and event straight to the base version,
 * so behaviour matches the base class.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMenuClickBefore(string FormUID , ref PItemEvent itemEvent)
        {
            // itemEvent goes on by ref, so any change the base makes to it reaches the original
            // caller.
            base.OnMenuClickBefore( FormUID , ref itemEvent);
        }

        public override void OnFormDataAddBefore(string FormUID , ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID , ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID , ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID , ref itemEvent);
        }

        public override void OnFormDataDeleteBefore(string FormUID , ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID , ref itemEvent);
            
        }

        public override void OnFormDataLoadBefore(string FormUID , ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadBefore(FormUID , ref itemEvent);
        }
    }
}
