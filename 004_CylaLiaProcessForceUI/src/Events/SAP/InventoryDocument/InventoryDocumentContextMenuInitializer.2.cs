/*
 * A right-click event handler whose before and after hooks override the base ones with empty
 * bodies, so neither does anything when it is called.
 */
using CylaLia.Core.UI.Controls.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryDocument
{
    internal class InventoryDocumentContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryDocumentContextMenuInitializer() : base()
        {
        }

        /// <summary>
        /// BubbleEvent is passed by value, so assigning it here could not reach the caller; only
        /// eventInfo, passed by ref, could.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// The eventInfo and formTypeEx values are received but not used.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
