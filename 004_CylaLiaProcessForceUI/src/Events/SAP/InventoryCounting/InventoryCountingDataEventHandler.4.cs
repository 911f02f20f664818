/*
 * Accepts data events only from form type "1474000001", the value given in its EnableEvent
 * attribute.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // String == is ordinal and case-sensitive, and a null FormTypeEx gives false
                // rather than an exception.
                return (businessObjectInfo.FormTypeEx == "1474000001");
            }
            catch
            {
                throw;
            }
        }
    }
}
