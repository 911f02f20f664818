/*
 * Cancels two context-menu commands on form type 65211 when the order header's U_MnfOrdDocEntry
 * field holds a linked document entry, showing an error message in the status bar instead.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.AddOnProcessors.Menus;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
  [EnableEvent("65211")]
  class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
      {
        var dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
        var productionOrderDetailsId = dbDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
        try
        {
          // Empty and "0" both count as no link, so the command goes ahead; a value such as "12"
          // blocks it.
          if (!String.IsNullOrEmpty(productionOrderDetailsId) && productionOrderDetailsId != "0")
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
            // Turning the bubble off keeps the menu command from running.
            this.SetBubbleEvent(false);
          }
        }
        finally
        {
          // Done in finally so the COM object is released even if the check or the message throws.
          Memory.ReleaseComObject(dbDataSource);
        }
      }
    }
  }
}
