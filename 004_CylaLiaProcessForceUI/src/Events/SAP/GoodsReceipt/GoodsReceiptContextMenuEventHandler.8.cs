/*
 * Sends goods receipt context-menu clicks on form type 721 to quality-control test helpers before
 * the click is processed. Menu IDs are matched by prefix, and each helper gets the "GR" tag.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
            }
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                // QualityControlData is passed by ref, so the helper can replace the static value
                // that GoodsReceiptForm holds.
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref GoodsReceiptForm.QualityControlData, "GR");
            }
        }
    }
}
