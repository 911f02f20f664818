/*
 * Declares a context-menu event handler that adds no members of its own, so everything it does is
 * inherited from ApplicationContextMenuEvent.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DocumentTypes.ManufacturingOrder;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.ProductionMonitor.MORelations;
using CylaLia.ProcessForce.UI.Forms.Resizable.ManufacturingOrderRelations;
using CylaLia.ProcessForce.UI.Utilities;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// The EnableEvent attribute attaches the key given here to this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
