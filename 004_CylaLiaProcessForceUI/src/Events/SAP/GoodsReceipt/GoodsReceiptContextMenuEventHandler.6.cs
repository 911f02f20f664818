/*
 * Routes clicks on two quality-control menu entries, registered under event ID 721, to the shared
 * quality-control test tools, passing the "GR" tag on each call.
 */
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This is a prefix match, so any menu UID that begins with this text opens the
            // existing tests; the two prefixes differ, so at most one branch runs per click.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
            }
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                // QualityControlData is read through the GoodsReceiptForm type and passed by ref,
                // so the callee can replace the value held there.
                UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref GoodsReceiptForm.QualityControlData, "GR");
            }
        }
    }
}
