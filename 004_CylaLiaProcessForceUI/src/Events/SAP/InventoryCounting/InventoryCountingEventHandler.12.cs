/*
 * Filters item events so that this handler responds only when the event comes from form type
 * 1474000001.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    using System;
    using CylaLia.Core.UI.Events;

    [Core.UI.Attributes.EnableEvent("1474000001")]
    internal class InventoryCountingEventHandler : ApplicationItemEvent
    {
        public InventoryCountingEventHandler() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The == comparison is ordinal and case-sensitive, so a form type that differs
                // only in letter case does not match.
                return itemEvent.FormTypeEx == "1474000001";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
