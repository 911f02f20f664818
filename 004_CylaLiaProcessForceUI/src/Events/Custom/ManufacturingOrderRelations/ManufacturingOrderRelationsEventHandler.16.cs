using CylaLia.Core.Common;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.Custom;
using CylaLia.ProcessForce.Forms.Custom.ManufacturingOrderRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// The attribute ties this handler to the form type "DORBEFEN_MORRel"; the empty body leaves all
    /// handling to ApplicationItemEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
    }
}
