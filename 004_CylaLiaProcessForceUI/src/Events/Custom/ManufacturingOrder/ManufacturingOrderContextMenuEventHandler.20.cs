using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Generators;
using sap = SAPbouiCOM;
using CylaLia.ProcessForce.Infrastructure;
using SAPbouiCOM;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.UI.Messaging;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.CrystalReports;
using CylaLia.ProcessForce.API.Reports;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Context-menu events are handled here only for forms of type "DORBEFEN_ManufacOrd", per the
    /// attribute. The class declares no members of its own, so all handling comes from
    /// ApplicationContextMenuEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
