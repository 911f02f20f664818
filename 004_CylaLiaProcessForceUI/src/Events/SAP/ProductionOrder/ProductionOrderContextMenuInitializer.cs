/*
 * Right-click handler tagged with form type "65211"; its before and after overrides both have
 * empty bodies, so they add no behaviour of their own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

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
