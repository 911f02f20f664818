/*
 * Declares an empty ApplicationItemEvent subclass marked with EnableEvent; it adds no members of
 * its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    { }
}
