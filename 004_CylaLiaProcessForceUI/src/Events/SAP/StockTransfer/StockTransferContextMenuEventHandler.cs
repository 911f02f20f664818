/*
 * Routes two quality-control context-menu clicks to the shared tools, using the code "IT" for both
 * branches. The create branch keeps its data on the menu initializer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
  [EnableEvent("940")]
  internal class StockTransferContextMenuEventHandler : ApplicationContextMenuEvent
  {
    public StockTransferContextMenuEventHandler()
    {
    }

    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      base.OnMenuClickBefore(ref menuEvent, BubbleEvent);

      // Prefix matching means only menu IDs starting with these "OrPool" names are handled here.
      // Every other click falls through untouched.
      if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
      {
        QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "IT");
      }
      else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
      {
        // State is passed by reference to StockTransferContextMenuInitializer.QualityControlData,
        // so the tools call can update the data the initializer holds.
        QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref StockTransferContextMenuInitializer.QualityControlData, "IT");
      }
    }
  }
}
