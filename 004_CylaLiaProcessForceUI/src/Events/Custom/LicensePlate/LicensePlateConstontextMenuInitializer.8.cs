/*
 * Overrides both right-click hooks of ApplicationRightClickEvent with empty bodies, so neither
 * hook changes the context menu info.
 */
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using PostSharp.Patterns.Diagnostics;

#nullable disable
namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
  internal class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
  {
    private static string LicensePlateFormUid = string.Empty;

    /// <summary>
    /// BubbleEvent is passed by value, so a change to it here would not reach the caller; only
    /// eventInfo is passed by ref.
    /// </summary>
    public override void OnRightClickBefore(
      ref PContextMenuInfo eventInfo,
      bool BubbleEvent,
      string formTypeEx)
    {
    }

    public override void OnRightClickAfter(
      ref PContextMenuInfo eventInfo,
      bool BubbleEvent,
      string formTypeEx)
    {
    }
  }
}
