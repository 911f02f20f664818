/*
 * Declares an empty event handler tagged with the DORBEFEN_MORRel event attribute.
 */
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations {

    /// <summary>
    /// Without members, all behavior comes from the ApplicationItemEvent base.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsEventHandler : Core.UI.Events.ApplicationItemEvent {
    }
}
