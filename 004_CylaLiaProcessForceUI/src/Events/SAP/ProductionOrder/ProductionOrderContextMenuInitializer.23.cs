/*
 * Registers right-click handling through EnableEvent("65211"). Both the before and after overrides
 * have empty bodies, so right-clicks on these forms get no added behaviour from this class.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Interfaces;
using CylaLia.ProcessForce.API.Menu;
using CylaLia.ProcessForce.UI.Menu.MenuModifiers.CommonMenuModifiers;
using CylaLia.ProcessForce.UI.Menu.MenuModifiers.ProductionOrder;
using InitialInfoData = CylaLia.Core.DI.Data.InitialInfoData;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public ProductionOrderContextMenuInitializer()
        {
        }

        /// <summary>
        /// Never calls SetBubbleEvent, so this handler never cancels the right-click.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
        }


        /// <summary>
        /// Takes no action after the context menu is built.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
        }
    }
}
