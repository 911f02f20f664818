using System.Windows.Forms;

using SAPbouiCOM;
using SAPbobsCOM;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.Documents;
using CylaLia.Core.DependencyInjection.Forms;
using CylaLia.Core.Preconditions;
using CylaLia.Core.Preconditions.Preconditions;
using CylaLia.Core.UI.UDO;
using CylaLia.Core.Fills;
using CylaLia.Core.ChooseFromList;
using CylaLia.Core.UI.Themes;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.Tools.DataTransferers;


namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    /// <summary>
    /// Registers item events for the order recommendation form type; with no overrides, the handler
    /// adds no behaviour of its own for that form.
    /// </summary>
    [EnableEvent("DORBEFEN_OrdRec")]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
    }
}
