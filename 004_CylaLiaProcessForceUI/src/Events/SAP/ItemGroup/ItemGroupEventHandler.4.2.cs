/*
 * Subclasses ApplicationItemEvent with five before-event overrides, all with empty bodies, so
 * deactivate, close, resize, key-down and menu-highlight events do nothing here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

#nullable enable
namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
  [EnableEvent("63")]
  internal class ItemGroupEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// None of these overrides calls its base method, so any base behaviour for these events is
    /// skipped.
    /// </summary>
    public override void OnFormDeactivateBefore(string? FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormCloseBefore(string? FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormResizeBefore(string? FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormKeyDownBefore(string? FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormMenuHighLightBefore(string? FormUID, ref PItemEvent itemEvent)
    {
    }
  }
}
