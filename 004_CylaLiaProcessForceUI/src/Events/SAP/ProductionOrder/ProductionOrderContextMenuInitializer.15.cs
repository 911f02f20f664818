/*
 * Registers right-click handling for forms of type 65211. Both the before and after hooks have
 * empty bodies, so a right-click on those forms passes through unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Routers;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public ProductionOrderContextMenuInitializer()
        {
        }

        /// <summary>
        /// Nothing runs here, and the event is not cancelled.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            finally
            {
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            finally
            {
            }
        }
    }
}
