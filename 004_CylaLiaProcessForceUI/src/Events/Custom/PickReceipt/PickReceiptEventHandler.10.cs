/*
 * Registers, through EnableEvent, an item event handler for DORBEFEN_PickReceipt forms without
 * overriding base behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptEventHandler : ApplicationItemEvent
    {
    }
}
