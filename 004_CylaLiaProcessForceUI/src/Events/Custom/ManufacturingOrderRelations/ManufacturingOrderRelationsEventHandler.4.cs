using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Database.Queries.Planning;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Registers this empty handler for the "DORBEFEN_MORRel" screen so its events pass through the
    /// base item-event dispatch.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
    }
}
