/*
 * Subscribes, through EnableEvent, to right-click events for form type 65211. Both the before and
 * after hooks are empty, so neither stage of the context menu event does anything.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;

  using PostSharp.Patterns.Diagnostics;

  [EnableEvent("65211")]
  [Trace(AttributePriority = 100)]
  internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
  {
    public ProductionOrderContextMenuInitializer()
    {
    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
    }

    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
    }
  }
}
