/*
 * Declares an internal context-menu event handler that adds nothing of its own to
 * ApplicationContextMenuEvent apart from an EnableEvent attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs.Common;
using CylaLia.Core.UI.Events.EventArgs.ContextMenu;
using CylaLia.ProcessForce.Forms.Custom.ManufacturingOrders.Helpers;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Documents.PickOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The class body is empty, so any handling comes from the base class or from code that reads
    /// this attribute and its string argument.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
