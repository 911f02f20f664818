/*
 * Overrides five after-event callbacks of the base item event class, each with an empty body, so
 * this class does no work of its own when these events arrive.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
  {
    /// <summary>
    /// Each itemEvent arrives by reference, so code added here could replace the caller's event
    /// value.
    /// </summary>
    public override void OnEditReportAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
          }

    public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
     
    }

    public override void OnRightClickAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
     
    }

    public override void OnMenuClickAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
     
    }

    public override void OnFormDataAddAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
     
    }
  }
}
