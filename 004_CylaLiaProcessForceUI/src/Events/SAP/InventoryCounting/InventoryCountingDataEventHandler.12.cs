/*
 * Filters data events so that this handler responds only to business-object events from form type
 * 1474000001.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    using System;
    using CylaLia.Core.UI.Events;

    [Core.UI.Attributes.EnableEvent("1474000001")]
    internal class InventoryCountingDataEventHandler : ApplicationDataEvent
    {
        public InventoryCountingDataEventHandler() { }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any other value yields false, including null, because string equality with null
                // is false.
                return businessObjectInfo.FormTypeEx == "1474000001";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
