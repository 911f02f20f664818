/*
 * On right-click in form type 711, stores the clicked row number in FormDataHolder under the key
 * "RowClicked" for that form type. The after-stage hook does nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Tools;
  using PostSharp.Patterns.Diagnostics;

  [EnableEvent("711")]
  [Trace(AttributePriority = 100)]
  public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
  {
    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      // Acts only when the formTypeEx parameter is "711". The stored resource is keyed by
      // eventInfo.FormTypeEx, not by this parameter.
      if (formTypeEx.Equals("711"))
      {
        FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
      }
    }

    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
    }
  }
}
