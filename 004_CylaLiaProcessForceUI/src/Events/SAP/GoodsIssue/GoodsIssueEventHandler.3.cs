/*
 * Reacts to SAP item events on forms of type "720": after such a form loads, it applies the layout
 * from an XML file to it, while its validate and choose-from-list hooks do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
  using PostSharp.Patterns.Diagnostics;
  using SAPbouiCOM;
  using SAP = CylaLia.Core.UI.Events.ApplicationItemEvent;

  [EnableEvent("720")]
  internal class GoodsIssueEventHandler : SAP
  {
    public GoodsIssueEventHandler()
    {
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
    }

    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      // Exact string match, so any other form type, null included, makes this handler decline the
      // event.
      return (itemEvent.FormTypeEx == "720");
    }
  }
}
