/*
 * When one of two specific menu actions fires on the OWOR-backed form (events registered for
 * 65211), it reads the header's U_MnfOrdDocEntry, and if that holds a real value it shows an error
 * and cancels the action before it runs.
 */
using CylaLia.Core.UI.EntityMenu;
using CylaLia.Core.UI.Events;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                var  oworDBDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                string mnfOrdDocEntry;
                // Row 0 is the header record; after Trim, an empty value or "0" both count as
                // having no manufacturing order link.
                mnfOrdDocEntry = oworDBDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {  
                   if (! string.IsNullOrEmpty(mnfOrdDocEntry) && mnfOrdDocEntry != "0")
                   {
                       StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                       // Clearing the bubble flag is what cancels the menu action; the finally
                       // block still releases the data source on this return.
                       SetBubbleEvent(false);

                       return;
                   }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oworDBDataSource);
                }
            }
        }
    }
}
