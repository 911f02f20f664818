/*
 * Before a click on a menu item in form type 721 is processed, this handler matches the clicked
 * menu ID by prefix and opens quality control test screens for a goods receipt, tagged "GR". It
 * opens either the list of existing tests, or the list of test protocols from which a new test is
 * created.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core.Connector;
using CylaLia.ProcessForce.Core.Reflection;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool")) //Open Existing Test Protocol
                {
                    QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
                }
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool")) //Create new Test Protocol
                {
                    // QualityControlData is a static field of the goods receipt form, passed by
                    // ref so the called tool can replace it, not only read it.
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt.GoodsReceiptForm.QualityControlData, "GR");
                }
            }

            catch (Exception e)
            {
                throw;
            }
        }
    }
}
