using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Empty body: all behaviour comes from ApplicationItemEvent; the attribute binds it to
    /// DORBEFEN_MORRel.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
    }
}
