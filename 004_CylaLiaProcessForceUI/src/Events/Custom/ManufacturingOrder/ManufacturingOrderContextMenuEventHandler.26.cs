/*
 * Declares a context-menu event class whose body is empty, so everything it does comes from the
 * ApplicationContextMenuEvent base class; the only thing it adds is the EnableEvent attribute.
 */
using System.Windows.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Attributes;
using CylaLia.ProcessForce.API.Core.Workflow.Base;
using CylaLia.ProcessForce.API.DataBridge;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Database.Documents.ManufacturingOrder.Logic;
using CylaLia.ProcessForce.UI.Forms.CustomCode.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.CustomForms.ManufacturingOrder.SupplyItemsByBin;
using CylaLia.ProcessForce.UI.Forms.CustomForms.Services.MultipleUpdate;
using Modules.Troubleshooting;
using Application = System.Windows.Forms.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The attribute passes the string "DORBEFEN_ManufacOrd" as its only argument, and nothing else
    /// in the class uses it.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
