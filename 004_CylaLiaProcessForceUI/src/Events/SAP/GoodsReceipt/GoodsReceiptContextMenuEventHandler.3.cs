/*
 * Before a menu click is processed, matches the clicked menu's identifier by prefix and passes the
 * event, tagged "GR", to quality control test tools: one prefix lists existing tests and the other
 * opens test protocols.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [CylaLia.Core.UI.Attributes.EnableEvent("721")]
    class GoodsReceiptContextMenuEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
            }

            // A separate if rather than else-if, so an identifier starting with both prefixes
            // would trigger both calls in this order.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                    
                // QualityControlData is static state on GoodsReceiptForm, passed by ref so the
                // tools can replace it.
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent,ref GoodsReceiptForm.QualityControlData, "GR");
                
            }

             
        }
    }
}
