/*
 * Accepts item events only from form type "1474000001", matching its EnableEvent attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() { }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Any other form type, including a null FormTypeEx, returns false without
                // throwing.
                return (itemEvent.FormTypeEx == "1474000001");
            }
            catch
            {
                throw;
            }
        }
    }
}
