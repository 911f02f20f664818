/*
 * Before the context menu opens on form type 711, saves the right-clicked row in FormDataHolder
 * under the form type and the key "RowClicked".
 */
using System.Windows.Forms;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.AddOnProcessors.Menus;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
  [EnableEvent("711")]
  public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
  {
    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      // The filter uses the formTypeEx parameter, while the storage key comes from the event
      // info's form type.
      if (formTypeEx.Equals("711"))
        FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
    }

    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
    }
  }
}
