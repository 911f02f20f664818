using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Helpers.Resources;
using CylaLia.ProcessForce.UI.Helpers.Resources.PromptMessages;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Enabled for form type "DORBEFEN_MORRel" with an empty body, so its item events get only the
    /// ApplicationItemEvent base behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {

    }
}
