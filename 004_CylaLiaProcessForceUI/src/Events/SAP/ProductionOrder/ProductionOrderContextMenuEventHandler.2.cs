/*
 * Stops two context-menu commands on the production order form when the order's OWOR record links
 * to a manufacturing order. It reads U_MnfOrdDocEntry from row 0 before the click runs; a value
 * other than empty or "0" shows an error and sets the bubble event to false.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                DBDataSource DBS_Product = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                // The value is trimmed so that padded values such as " 0 " still match the "0"
                // check below.
                string mnfOrdDocEntry = DBS_Product.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    if (string.IsNullOrEmpty(mnfOrdDocEntry) == false && mnfOrdDocEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        // BubbleEvent is a by-value parameter, so assigning it would not reach the
                        // caller; the base class's SetBubbleEvent reports the refusal instead.
                        SetBubbleEvent(false);
                    }
                }
                finally { Memory.ReleaseComObject(DBS_Product); }
            }
        }
    }
}
