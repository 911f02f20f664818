/*
 * Hooks right-click events for form type 65211 through the EnableEvent attribute. Both hooks have
 * empty bodies, so right-clicks on that form get no added behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

using PostSharp.Patterns.Diagnostics;




namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public ProductionOrderContextMenuInitializer() : base()
        { }

        /// <summary>
        /// Left empty; BubbleEvent is not changed.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }
}
