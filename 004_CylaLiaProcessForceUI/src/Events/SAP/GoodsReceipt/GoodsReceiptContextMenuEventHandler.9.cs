/*
 * Before a context-menu click is processed on forms matched by the "721" attribute, sends quality
 * control commands to QualityControlTestTools and tags each call with "GR".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    internal class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
            }
            // This is a separate if, not an else, so a MenuUID starting with both prefixes runs
            // both actions; only this one passes the shared GoodsReceiptForm.QualityControlData by
            // reference.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref GoodsReceiptForm.QualityControlData, "GR");
            }
        }
    }
}
