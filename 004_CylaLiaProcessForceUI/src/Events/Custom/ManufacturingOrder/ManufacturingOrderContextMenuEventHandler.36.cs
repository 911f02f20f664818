using CylaLia.ProcessForce.UI.Forms;

using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Blocking;
using CylaLia.Core.UI.Events.Scope;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Extensions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Events.Blocking;
using CylaLia.ProcessForce.API.Events.Blocking.Document;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.Native.File;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Locales;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DataBinding.Collections;
using CylaLia.Core.UI.Message;

using SAPbobsCOM;
using CylaLia.Core.UI.Events.Scope.Rules;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.ScrapType;
using CylaLia.Core.Handlers;
using SAPbouiCOM;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Menus.Context;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Scopes this handler to the form type "DORBEFEN_ManufacOrd", so only right-click events on that
    /// form reach it. The class adds no members, so every context menu event it receives is handled
    /// entirely by the inherited ApplicationContextMenuEvent behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {        
    }
}
