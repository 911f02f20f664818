/*
 * Subclasses ApplicationItemEvent and overrides five before-event hooks with empty bodies, so none
 * of these events triggers work here and each ref itemEvent goes back to its caller unchanged.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  /// <summary>
  /// The PostSharp Log aspect wraps this class's methods with entry and exit logging, so these
  /// calls still show in logs even though their bodies are empty.
  /// </summary>
  [Log()]
  internal class PrintParamsEventHandler : ApplicationItemEvent
  {
    public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }

    public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }

    public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }

    public override void OnLostFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }

    public override void OnComboSelectBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }
  }
}
