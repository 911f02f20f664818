namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  using Core.UI.Events;
  using Logger;

  /// <summary>
  ///   Class created for Print Parameters dialog to inhibit Form Clients events fired from base form.
  /// </summary>
  internal class PrintParamsEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Overriding with a body that only logs keeps the base form's handling of this event from
    /// running for the print parameters dialog; removing the override lets it run again.
    /// </summary>
    public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
    {
      //Do not delete this events
      Log.Trace("Base form OnFormDeactivateBefore");
    }

    /// <summary>
    /// Close, resize, key down and menu highlight follow the same rule: each override only leaves a
    /// trace entry, so the base handling stays suppressed.
    /// </summary>
    public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
    {
      //Do not delete this events
      Log.Trace("Base Form OnFormCloseBefore");
    }

    public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
    {
      //Do not delete this events
      Log.Trace("Base form OnFormResizeBefore");
    }

    public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
    {
      //Do not delete this events
      Log.Trace("Base form OnFormKeyDownBefore");
    }

    public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
    {
      //Do not delete this events
      Log.Trace("Base form OnFormMenuHighLightBefore");
    }
  }
}
