/*
 * Declares a context-menu event class that derives from ApplicationContextMenuEvent and adds
 * nothing of its own, so its behaviour is whatever that base class provides, with the EnableEvent
 * attribute attached to it.
 */
using System.Data.SqlTypes;
using CylaLia.Core.Application;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Commons.Helpers;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Packages.ManufacturingOrder;
using SAPbouiCOM;
using NLog;
using CylaLia.ProcessForce.UI.Events.ControlsAdditionalUserFields;
using CylaLia.ProcessForce.UI.DialogQuery;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.ProcessForce.BL.Packages.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.BL.Commons;
using CylaLia.ProcessForce.UI.Events.Attributes;
using CylaLia.ProcessForce.UI.Events.Attributes.Verification;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Verification;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Navigation;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Navigation.Type.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Reporting;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.UI.Navigation.Type.ProductionInvoice;
using CylaLia.ProcessForce.API.Documents.Shortage;
using CylaLia.ProcessForce.UI.Navigation.Type.ShortageDocType;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The class body is empty, so all handling comes from ApplicationContextMenuEvent. The string
    /// "DORBEFEN_ManufacOrd" is passed to EnableEvent exactly as written, so changing it changes
    /// the value that attribute carries for this class.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
