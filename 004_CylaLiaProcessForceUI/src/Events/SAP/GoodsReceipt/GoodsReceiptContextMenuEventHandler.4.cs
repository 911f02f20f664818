/*
 * Handles clicks on two goods receipt context menu entries. Each click goes to a shared
 * quality-control helper with the tag "GR": one helper lists existing tests, the other lists test
 * protocols for creating one.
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
            try
            {
                // Both checks use StartsWith, so menu IDs that only begin with these prefixes also
                // match. The two prefixes differ, so at most one branch runs.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
                    QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
                // GoodsReceiptForm.QualityControlData is static and passed by reference, so the
                // helper can replace the value the goods receipt form sees.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref GoodsReceiptForm.QualityControlData, "GR");
            }
            catch
            { throw; }
        }

    }
}
