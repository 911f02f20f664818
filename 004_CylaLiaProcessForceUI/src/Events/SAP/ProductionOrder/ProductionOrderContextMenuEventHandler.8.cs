/*
 * Blocks menu commands 5922 and 5923 on forms registered for event 65211 when the form's OWOR data
 * source holds a linked U_MnfOrdDocEntry. In that case it shows an error from the status bar
 * resource and cancels the event.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ProductionOrderContextMenuEventHandler()
        {
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                var item = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                // Only row 0 is read, and the value is trimmed so that padded blanks count as
                // empty.
                var docEntry = item.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    // An empty value and "0" both mean that no order is linked.
                    if (!string.IsNullOrEmpty(docEntry) && docEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        // Setting bubble to false stops the menu action from going ahead.
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // The data source's COM handle is released even if showing the message throws.
                    Memory.ReleaseComObject(item);
                }
            }
        }
    }
}
