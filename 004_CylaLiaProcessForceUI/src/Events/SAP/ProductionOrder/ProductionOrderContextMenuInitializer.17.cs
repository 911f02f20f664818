/*
 * Hooks right-click events for form type 65211, but both the before and after handlers have empty
 * bodies, so a right-click here changes nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }

            catch
            {
                // Rethrows the exception unchanged, keeping its original stack trace.
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }

            catch
            {
                throw;
            }
        }
    }
}
