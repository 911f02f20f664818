/*
 * Event handler whose five overridden "before" hooks (menu click and form data add, update, delete
 * and load) each hand the form UID and event straight to the base class, so the resulting
 * behaviour is exactly that of ApplicationItemEvent.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent travels by ref, so any change the base handler makes to it reaches the
            // caller; the other hooks below pass it the same way.
            base.OnMenuClickBefore(FormUID, ref itemEvent);
            {
            }
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
            {
            }
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
            {
            }
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
            {
            }
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Load runs through the same pass-through as add, update and delete.
            base.OnFormDataLoadBefore(FormUID, ref itemEvent);
            {
            }
        }
    }
}
