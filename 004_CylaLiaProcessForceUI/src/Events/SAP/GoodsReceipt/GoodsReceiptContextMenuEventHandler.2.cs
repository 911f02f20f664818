/*
 * Sends clicks on two quality-control context menu entries to QualityControlTestTools, tagging
 * each call with "GR". Entries are matched by the start of their MenuUID. One entry opens the list
 * of existing tests; the other opens the test protocols with the goods receipt form's
 * quality-control data.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    [Log]
    internal class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // This is a prefix match, so suffixed MenuUIDs also match. The two checks are
                // separate ifs, so a UID matching both prefixes runs both calls.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
                {
                    QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
                }

                if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
                {
                    // QualityControlData is a static field on GoodsReceiptForm passed by ref, so
                    // the helper works on that shared field itself.
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent,
                        ref GoodsReceiptForm.QualityControlData, "GR");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
