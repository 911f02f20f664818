/*
 * Handles clicks on the goods receipt form's quality-control context-menu entries by UID prefix.
 * The open entry lists existing QC tests and the create entry lists test protocols, both for
 * transaction type "GR".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;




namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // StartsWith is used because the clicked UID carries "|formUID|row" after the base
            // UID, as built by the initializer.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
            }
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                // QualityControlData is a static field passed by ref, so the tool may replace the
                // shared value.
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref Forms.SAP.GoodsReceipt.GoodsReceiptForm.QualityControlData, "GR");
            }
        }
    }
}
