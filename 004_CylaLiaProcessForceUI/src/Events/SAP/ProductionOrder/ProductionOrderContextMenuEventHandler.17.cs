/*
 * Before either of two context-menu commands runs on forms of type 65211, reads U_MnfOrdDocEntry
 * from the first row of the OWOR data source. If it holds a nonzero value, shows an error on the
 * status bar and stops the command; other menu IDs pass through.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    ///<summary>
    /// Blocks receipts and issues when the production order is linked to a manufacturing order.
    ///</summary> 
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
                {
                    DBDataSource ds = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    var docEntry = ds.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {
                        // An empty or "0" value means no link, so the command goes ahead; the
                        // earlier Trim makes a whitespace-only value count as empty.
                        if (!string.IsNullOrEmpty(docEntry) && docEntry != "0" )
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            // Clearing the bubble flag keeps the menu command from continuing.
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // Releases the data source COM object even if the status bar call throws.
                        Memory.ReleaseComObject(ds);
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
