/*
 * Blocks two context-menu commands on forms of type 65211 when the order header carries a linked
 * document entry. Before the click is processed, it reads U_MnfOrdDocEntry from row 0 of the OWOR
 * header data source. If that value is set, it shows an error and cancels the event.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.NavigationTree;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;





namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder


{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent

    {
        public ProductionOrderContextMenuEventHandler() : base()
        {
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {

                DBDataSource dataSourceHeader = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");

                string docEntry = dataSourceHeader.GetValue("U_MnfOrdDocEntry", 0).Trim();

                try
                {
                    // An empty value and "0" both count as no link, so only a real entry blocks
                    // the command.
                    if (!string.IsNullOrEmpty(docEntry) && docEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        SetBubbleEvent(false);
                        return;
                    }
                }
                finally
                {
                    // Runs in finally so the COM object is released on the early return as well.
                    Memory.ReleaseComObject(dataSourceHeader);
                }
            }
        }
    }
}
