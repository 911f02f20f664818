/*
 * Accepts item events only for form type "1474000006": HandleEvent returns true on an exact,
 * case-sensitive match and false for any other form.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [CylaLia.Core.UI.Attributes.EnableEvent("1474000006")]
    class InventoryPostingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public InventoryPostingEventHandler()
            : base()
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000006";
        }
    }
}
