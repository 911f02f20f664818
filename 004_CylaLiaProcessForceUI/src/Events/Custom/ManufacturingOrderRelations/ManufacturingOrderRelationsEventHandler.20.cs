#region Using

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

#endregion Using


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations;

/// <summary>
/// Empty subclass; the attribute binds inherited item-event handling to DORBEFEN_MORRel.
/// </summary>
[EnableEvent("DORBEFEN_MORRel")]
internal class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
{
}
