/*
 * Right-click handler whose before and after overrides both have empty bodies, so neither one acts
 * on the click.
 */
using System.Diagnostics.CodeAnalysis;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryDocument
{
    [Log]
    [ExcludeFromCodeCoverage]
    class InventoryDocumentContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// BubbleEvent is passed by value, so assigning it here could not cancel the click.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            
        }

    }
}
