/*
 * Handles right-click events on the inventory document form, but both overrides are empty and
 * neither calls the base implementation, so a call only produces the detailed log entry.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryDocument
{
    internal class InventoryDocumentContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryDocumentContextMenuInitializer()
        : base() { }
        /// <summary>
        /// The PostSharp attribute logs each call at the detailed level; the before and after hooks
        /// differ only in when the base event raises them.
        /// </summary>
        [LogAspect(LoggingLevel.Detailed)]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
        [LogAspect(LoggingLevel.Detailed)]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
