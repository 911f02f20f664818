/*
 * Hooks right-click events for form type 65211. Both overrides only call the base implementations
 * and add no context menu behaviour of their own.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core.Database;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public ProductionOrderContextMenuInitializer() { }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);

        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);

        }
    }
}
