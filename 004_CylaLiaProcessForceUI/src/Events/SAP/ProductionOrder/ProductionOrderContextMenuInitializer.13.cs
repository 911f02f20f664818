/*
 * Subscribes to right-click events for form type 65211, but takes no action before or after the
 * context menu appears.
 */
using CylaLia.Core.DI.Database.Recordset;
using CylaLia.Core.SelectionCriteria;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Accessors.ProductionOrderAccessors;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Neither override stores state or cancels the event, so right-clicks on this form behave
        /// as they would without the handler.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
