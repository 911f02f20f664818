/*
 * Handles clicks on the quality control entries of the stock transfer context menu, form type
 * "940". An entry whose UID starts with the open prefix lists existing QC tests. One with the
 * create prefix lists test protocols, using the shared QualityControlData dictionary. Both calls
 * use transaction type "IT".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    [EnableEvent("940")]
    class StockTransferContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public StockTransferContextMenuEventHandler()
        {
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // StartsWith is needed because the initializer appends "|formUID|row" to each menu
            // UID.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "IT");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref StockTransferContextMenuInitializer.QualityControlData, "IT");
            }
        }
    }
}
