/*
 * Routes clicks on the stock transfer form's quality-control context-menu entries to the QC
 * screens. It matches on the menu UID prefix because the initializer appends the form UID and row
 * to each entry's UID. The create branch passes the initializer's shared QualityControlData
 * dictionary by reference.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    [EnableEvent(SAPFormUIDs.StockTransposition)]

    class StockTransferContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public StockTransferContextMenuEventHandler() { }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // A click whose UID starts with neither prefix does nothing here.
            if (menuEvent.MenuUID.StartsWith(OpenExsitingQualityControlTestMenuUID))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, Constants.TransactionTypes.InventoryTransfer);
            }
            else if (menuEvent.MenuUID.StartsWith(CreateQualityControlTestMenuUID))
            {
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref StockTransferContextMenuInitializer.QualityControlData,
                    Constants.TransactionTypes.InventoryTransfer);
            }
        }
    }
}
