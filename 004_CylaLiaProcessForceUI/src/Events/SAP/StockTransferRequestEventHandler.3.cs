/*
 * Reacts to events on the form type named in the attribute: once such a form has closed, temporary
 * drafts are deleted before the base close handling runs, and HandleEvent limits the handler to
 * that form type.
 */
using CylaLia.ProcessForce.Gantt;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [CylaLia.Core.UI.Attributes.EnableEvent("1250000940")]
    internal class StockTransferRequestEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Runs before the base call, so the drafts are already gone when the base close
                // handling runs.
                CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderContextMenuEventHandler.DeleteTemporaryDrafts(true);
                base.OnFormCloseAfter(FormUID, ref itemEvent);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Any event from another form type returns false, so this handler does not take
                // it.
                return itemEvent.FormTypeEx == this.FormType;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
