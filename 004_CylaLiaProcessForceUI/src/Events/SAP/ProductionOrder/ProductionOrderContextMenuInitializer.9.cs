/*
 * Before the context menu opens on form type 65211, saves the right-clicked row in FormDataHolder
 * under the form type and the key "RowClicked".
 */
using System.Windows.Forms;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.AddOnProcessors.Menus;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
  [EnableEvent("65211")]
  class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
  {
    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      // The filter tests the event info's form type, not the formTypeEx parameter.
      if (eventInfo.FormTypeEx.Equals("65211"))
        FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
    }

    /// <summary>
    /// Nothing happens after the menu opens.
    /// </summary>
    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
    }
  }
}
