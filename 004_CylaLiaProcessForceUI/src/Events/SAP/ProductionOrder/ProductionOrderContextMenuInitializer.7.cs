/*
 * Right-click handler for forms of type "65211" whose before and after hooks are both empty, so
 * any exception is simply rethrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {        
        public ProductionOrderContextMenuInitializer()
        {

        }

        /// <summary>
        /// Runs before the context menu opens, but neither this hook nor the after hook changes
        /// eventInfo or the bubble flag.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                
            }
            catch
            {
                throw;
            }
        }
    }
}
