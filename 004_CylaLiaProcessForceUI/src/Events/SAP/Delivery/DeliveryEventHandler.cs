/*
 * Reacts to item events of forms whose type is "140": after such a form loads, it passes the form
 * to DeliveryFormUpdater with that type code, and any exception is shown as a status bar error
 * rather than propagating.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler() : base()
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception ex)
            {
                // The error is reported by message key together with the exception text and is not
                // rethrown, so the load event itself completes.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                _ = ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140";
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Filters which events reach the overrides above, so they only ever run for forms of
            // type "140".
            return itemEvent.FormTypeEx == "140";
        }
    }
}
