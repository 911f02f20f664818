/*
 * Right-click handler tied by EnableEvent to form type "65211" that overrides both the before and
 * after hooks with empty bodies. It therefore does nothing on any context menu event for that
 * form, and any behaviour for this form comes from the menu-click handler.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.MasterData;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using UDO = CylaLia.ProcessForce.API.BusinessObjects.UDO;
using HR = CylaLia.ProcessForce.API.HumanResources;
using ED = CylaLia.ProcessForce.API.BusinessObjects.EmployeesDays;
using DBTool = CylaLia.ProcessForce.Database.Tools.StringTools;
using DBSettings = CylaLia.ProcessForce.Database;
using CylaLia.Core.Security;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
