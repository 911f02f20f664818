/*
 * Reacts to item events for one form type: after such a form closes, it has the manufacturing
 * order context menu handler delete temporary drafts, then runs the base close handling; it
 * accepts an event only when the event's form type matches its own.
 */
using CylaLia.ProcessForce.API.Collections;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.Forms.Utils;
using CylaLia.Core.Controls;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrders;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.SettingsData;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Forms.Utils.Controls;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [CylaLia.Core.UI.Attributes.EnableEvent("1250000940")]
    class StockTransferRequestEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Drafts are removed before the base close handling runs.
            ManufacturingOrderContextMenuEventHandler.DeleteTemporaryDrafts(true);
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other form type yields false.
            return itemEvent.FormTypeEx == FormType;
        }
    }
}
