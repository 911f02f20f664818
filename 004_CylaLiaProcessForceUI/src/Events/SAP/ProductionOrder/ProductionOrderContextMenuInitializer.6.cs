/*
 * Registers a right-click handler for form type 65211 whose before and after hooks are both empty,
 * so it reads, stores and cancels nothing.
 */
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.UDO;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
	[EnableEvent("65211")]
    internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public ProductionOrderContextMenuInitializer()
            : base()
        {
        }

        /// <summary>
        /// BubbleEvent is left untouched, so the context menu opens as usual.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {       
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
