using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Events;
using CylaLia.ProcessForce.UI.Forms.MasterData;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Reporting;
using Config = SPECOM.Common.Config;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// The attribute ties this empty handler to form type DORBEFEN_MORRel; all item-event behaviour
    /// comes from ApplicationItemEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : Core.UI.Events.ApplicationItemEvent
    {

    }
}
