/*
 * Overrides five before-events of ApplicationItemEvent (form deactivate, close, resize, key-down
 * and menu highlight) with empty bodies, so none of them acts here or calls the base
 * implementation.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  internal class PrintParamsEventHandler : ApplicationItemEvent
  {
    #region FormEvents

    /// <summary>
    /// The ref itemEvent is neither read nor changed here, so the caller gets it back as it was.
    /// </summary>
    public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    #endregion
  }
}
