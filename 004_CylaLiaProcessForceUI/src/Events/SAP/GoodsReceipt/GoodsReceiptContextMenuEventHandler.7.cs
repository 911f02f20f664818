/*
 * Routes clicks on two context-menu entries of the form registered under "721" to the
 * quality-control helpers before SAP handles the click. Both calls pass the tag "GR", and test
 * creation also gets the goods receipt form's shared quality-control data by reference.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Prefix matching means any menu UID starting with this text opens the list of
                // existing tests.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
                    QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent,"GR");

                if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent,ref GoodsReceiptForm.QualityControlData,"GR");

            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
