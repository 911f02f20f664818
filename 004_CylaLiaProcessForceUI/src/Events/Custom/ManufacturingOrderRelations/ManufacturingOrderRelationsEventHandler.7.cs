using CylaLia.Core.Common;
using CylaLia.Core.Helpers;
using CylaLia.Core.Security;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Services;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Interfaces;
using CylaLia.ProcessForce.API.Services.Interfaces;
using CylaLia.ProcessForce.API.Tables.Interfaces;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.UDO;
using CylaLia.ProcessForce.Scheduling.SAPAdapters;
using CylaLia.ProcessForce.UI.Models;
using SAPbobsCOM;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Utils.Helpers;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// The attribute is what enables events from the form with ID "DORBEFEN_MORRel"; the class body is
    /// empty, so those events get only the behaviour inherited from ApplicationItemEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {

    }
}
