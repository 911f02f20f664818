/*
 * Hooks right-click events for form type "65211", the same type the production order menu handler
 * uses. Both callbacks are empty, so right-clicks pass through unchanged.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public ProductionOrderContextMenuInitializer()
        {
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }
}
