/*
 * Registers right-click hooks for forms registered under "65211". Both hooks have empty try
 * blocks, so right-clicking on these forms gets no extra behavior here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Forms.Base;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Runs before the context menu opens and changes nothing in the event info.
        /// </summary>
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the menu opens and also leaves the event untouched.
        /// </summary>
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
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
