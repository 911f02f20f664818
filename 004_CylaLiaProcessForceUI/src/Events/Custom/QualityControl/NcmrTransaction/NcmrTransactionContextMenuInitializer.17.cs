/*
 * Forwards right-click events on the NCMR transaction form to a context menu manager built by
 * NcmrTransactionHelper, passing the current form and event info in both phases.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
 
  [
    EnableEvent("DORBEFEN_NcmrTrans")]
  internal class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
  {
    public NcmrTransactionContextMenuInitializer() : base()
    {
      // The manager is built once per handler instance, so the before and after overrides share
      // the same object.
      _contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo, null);
    }

    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
      // As in the before phase, the third argument is null.
      _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo, null);
    }
  }
}
