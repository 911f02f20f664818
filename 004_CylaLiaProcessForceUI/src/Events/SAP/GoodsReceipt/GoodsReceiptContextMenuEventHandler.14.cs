/*
 * Handles clicks on context-menu entries of form type "721" before they are processed, and passes
 * the quality-control entries to QualityControlTestTools, tagging both calls with "GR".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using CylaLia.PostSharp.Logging;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    [Log(AttributePriority = 1)]
    internal class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Entries are matched by prefix, so any menu ID that begins with this text opens the
            // list of existing tests.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool")
                )
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
            }
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool")
               )
            {
                // QualityControlData is passed by ref, so the callee can replace the value held on
                // GoodsReceiptForm.
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref GoodsReceiptForm.QualityControlData, "GR");

            }
        }
    }

}
