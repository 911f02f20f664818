/*
 * Overrides five before-phase item-event hooks of ApplicationItemEvent with empty bodies, so each
 * leaves the ref-passed event unchanged and does not run the base implementation.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  /// <summary>
  /// PostSharp's Log aspect traces calls to this class's methods, so these empty hooks still
  /// produce log entries when invoked.
  /// </summary>
  [Log]
  internal class PrintParamsEventHandler : ApplicationItemEvent
  {
    public PrintParamsEventHandler()
    {
    }

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {}

    public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent) {}

    public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent) {}

    public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent) {}

    public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent) {}
  }
}
