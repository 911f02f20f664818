/*
 * Declares a context menu event handler whose behavior all comes from its base class, adding no
 * members of its own.
 */
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
    }
}
