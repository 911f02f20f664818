/*
 * Subscribes to right-click events on forms of type 65211, but both the before and after callbacks
 * are empty, so right-clicks on those forms pass through unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.UI.Tools;
using CylaLia.Core.SystemForms;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public ProductionOrderContextMenuInitializer()
            : base()
        { }

        /// <summary>
        /// Neither callback calls SetBubbleEvent, so the event is never cancelled here.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            finally
            {

            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            finally
            {

            }
        }
    }
}
