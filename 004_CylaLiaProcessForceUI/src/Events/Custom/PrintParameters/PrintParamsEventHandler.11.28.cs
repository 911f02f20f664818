/*
 * Subclasses the core application item event class and overrides five after-event callbacks with
 * empty bodies, so none of them calls the base implementation.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  using CylaLia.Core.UI.Events;

  internal class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
  {
    /// <summary>
    /// The empty body leaves the by-reference item event untouched.
    /// </summary>
    public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }
  }
}
