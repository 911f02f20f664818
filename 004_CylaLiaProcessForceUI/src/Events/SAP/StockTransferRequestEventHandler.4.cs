/*
 * Reacts to item events for the form registered in EnableEvent, accepting only those whose form
 * type matches FormType, and clears temporary drafts after the form closes.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [EnableEvent("1250000940")]
    class StockTransferRequestEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormType;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {                
                // Runs before the base handler, so if deleting drafts throws, the base close logic
                // is skipped.
                ManufacturingOrderContextMenuEventHandler.DeleteTemporaryDrafts(true);
                base.OnFormCloseAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged to the caller.
                throw;
            }

        }
    }
}
