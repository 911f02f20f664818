/*
 * Declares an empty handler class: all its behavior is inherited from ApplicationItemEvent, and it
 * is marked with an EnableEvent attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
    }
}
