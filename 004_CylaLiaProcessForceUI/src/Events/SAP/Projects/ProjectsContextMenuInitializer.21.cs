/*
 * Before the context menu opens on form type 711, stores the clicked row in FormDataHolder under
 * the key "RowClicked" for that form type, where later menu handling can read it.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
  [EnableEvent("711")]
  public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
  {
    /// <summary>
    /// Adds nothing beyond the base handler.
    /// </summary>
    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
      try
      {
        if (formTypeEx.Equals("711"))
        {
          FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }
  }  
}
