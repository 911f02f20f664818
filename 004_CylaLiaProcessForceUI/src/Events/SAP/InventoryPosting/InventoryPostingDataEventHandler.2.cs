/*
 * Accepts data events only for form type "1474000006": HandleEvent returns true on an exact,
 * case-sensitive match of the form type and false for any other form.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [CylaLia.Core.UI.Attributes.EnableEvent("1474000006")]
    class InventoryPostingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InventoryPostingDataEventHandler()
            : base()
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000006";
        }
    }
}
