/*
 * Clicks on the two quality control context menu entries of a goods receipt form are sent to the
 * shared quality control tools, tagged with transaction type "GR". The create path also passes the
 * goods receipt form's shared QualityControlData by reference.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    internal class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The menu UID is matched by prefix, so a UID with any suffix after the fixed text
            // still reaches this branch.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                Custom.QualityControl.QualityControlTest.QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
                // Each branch returns, so one click starts at most one action.
                return;
            }
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                Custom.QualityControl.QualityControlTest.QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref Forms.SAP.GoodsReceipt.GoodsReceiptForm.QualityControlData, "GR");
                return;
            }
        }
    }
}
