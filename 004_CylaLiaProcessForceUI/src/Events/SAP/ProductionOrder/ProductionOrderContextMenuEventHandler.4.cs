/*
 * Before either of two menu commands, on forms enabled for type 65211, reads U_MnfOrdDocEntry from
 * the first row of the OWOR data source. If that value is neither empty nor "0", it shows an error
 * and cancels the command.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
  using CylaLia.Core.DI.Tools;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Tools;
  using PostSharp.Patterns.Diagnostics;
  using SAPbouiCOM;

  [EnableEvent("65211")]
  [Trace(AttributePriority = 100)]
  internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
  {
    public ProductionOrderContextMenuEventHandler()
    {
    }

    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      if ((menuEvent.MenuUID == "5922") || (menuEvent.MenuUID == "5923"))
      {
        var oWOR = ((DBDataSource)menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR"));

        // Trimming means a whitespace-only value counts as empty and does not block.
        string blocked = oWOR.GetValue("U_MnfOrdDocEntry", 0).Trim();
        try
        {
          if (!string.IsNullOrEmpty(blocked) && (blocked != "0"))
          {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
            // Cancels through the base class, because the BubbleEvent parameter is passed by
            // value.
            SetBubbleEvent(false);
          }
        }
        finally
        {
          // Runs even if showing the message throws, so the COM reference is always released.
          Memory.ReleaseComObject(oWOR);
        }
      }
    }
  }
}
