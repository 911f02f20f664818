/*
 * Reacts to context-menu clicks on forms registered under "721" before the default action runs.
 * Two menu ID prefixes are matched, and each opens a quality control test tool with the source tag
 * "GR".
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
    [ExtremeLog]
    class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This is a prefix match, so any menu ID beginning with this text opens the list of
            // existing tests.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
            }
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                // The goods receipt form's static quality control data is passed by reference, so
                // the called tool can replace that shared value.
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent,ref GoodsReceiptForm.QualityControlData, "GR");

            }
        }

    }
}
