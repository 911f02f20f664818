/*
 * Blocks two context menu commands on the production order form when the order is linked to a
 * manufacturing document. Before either command runs, it reads the link field from the form's OWOR
 * data source. If a link is set, it shows an error and cancels the command.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent(Forms.SBO_ProductionOrder)]
    internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ProductionOrderContextMenuEventHandler() { }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                var DBDProdOrd = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                // Row 0 of OWOR holds the order shown on the form. The value is trimmed before it
                // is tested.
                var manufacturingDoc = DBDProdOrd.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    // An empty value or "0" means there is no linked document, so the command goes
                    // ahead. For example, "17" blocks it.
                    if (!String.IsNullOrEmpty(manufacturingDoc) && manufacturingDoc != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // The data source handle is released once its value has been read, even if the
                    // message call throws.
                    Memory.ReleaseComObject(DBDProdOrd);
                }
            }
        }
    }
}
