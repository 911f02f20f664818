/*
 * Blocks two menu commands on forms registered under "65211" when the order header is linked to
 * another document. Before the click is handled, it reads U_MnfOrdDocEntry from the OWOR data
 * source. If that field holds a nonzero entry, it shows an error and cancels the event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
                {
                    SAPbouiCOM.DBDataSource oDBDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    // Only row 0 of the data source is read. Trim makes a blank field empty, so a
                    // blank field counts as unlinked, just like "0".
                    string mnfOrdDE = oDBDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {
                        if (!string.IsNullOrEmpty(mnfOrdDE) && mnfOrdDE != "0")
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            // Passing false cancels the menu action, so the command never runs for
                            // a linked order.
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // The release sits in finally, so the COM data source is freed even when
                        // showing the message throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDBDataSource);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
