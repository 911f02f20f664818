/*
 * Accepts item events only from forms of type 1474000006, matching its EnableEvent attribute, as
 * the data event handler does for business-object events.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingEventHandler : ApplicationItemEvent
    {
        public InventoryPostingEventHandler()
            : base()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Any other or null form type yields false, so the event is not handled.
                return itemEvent.FormTypeEx == "1474000006";
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
