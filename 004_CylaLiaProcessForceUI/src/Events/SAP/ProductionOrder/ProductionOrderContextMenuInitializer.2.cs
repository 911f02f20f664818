/*
 * Hooks into right-clicks on the production order form, but both handlers are empty, so
 * right-clicks there get no extra handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
