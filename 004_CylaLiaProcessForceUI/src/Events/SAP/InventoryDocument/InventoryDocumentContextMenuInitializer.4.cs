/*
 * Right-click event handler whose before and after overrides are both empty, so it takes no action
 * of its own when either hook fires.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryDocument
{
    /// <summary>
    /// PostSharp's Log aspect traces calls into these methods.
    /// </summary>
    [Log]
    class InventoryDocumentContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryDocumentContextMenuInitializer() : base()
        {

        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }
}
