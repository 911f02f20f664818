/*
 * Before the Receipt or Issue menu command (menu IDs 5922 and 5923) runs, reads the order's
 * U_MnfOrdDocEntry header value. When that value holds a reference, shows an error and cancels the
 * command.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
  [EnableEvent("65211")]
  class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
  {
    public ProductionOrderContextMenuEventHandler() : base() { }

    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      base.OnMenuClickBefore(ref menuEvent, BubbleEvent);

      try
      {
        if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923") // Receipt , Issue 
        {
          var oform = menuEvent.CurrentForm;
          DBDataSource dbDS = oform.DataSources.DBDataSources.Item("OWOR");
          // Row 0 of the OWOR data source holds the header field.
          var s = dbDS.GetValue("U_MnfOrdDocEntry", 0).Trim();
          
          try
          {
            // An empty value and "0" both mean no linked document, so " 12 " trims to "12" and
            // blocks the command.
            if (!string.IsNullOrEmpty(s) && s != "0")
            {
              StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
              SetBubbleEvent(false);
            }
          }
          finally
          {
            // The finally block frees the COM data source handle even if showing the message or
            // cancelling throws.
            Memory.ReleaseComObject(dbDS);
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }
  }
}
