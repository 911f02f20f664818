/*
 * Before menu clicks 5922 or 5923 run on forms of type 65211, reads U_MnfOrdDocEntry from the
 * first OWOR row and cancels the click with an error message when that field holds a nonzero
 * reference.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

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
            if (menuEvent.MenuUID == "5922" ||
                menuEvent.MenuUID == "5923")
            {
                var productionOrderDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                // Trimming first means a padded value such as " 0 " still counts as the "0" that
                // allows the click.
                var mfRef = productionOrderDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    // Empty and "0" both mean no reference; a value like "12" blocks the click.
                    if (!string.IsNullOrEmpty(mfRef) && mfRef != "0")
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        // Cancelling the bubble stops the menu action from running.
                        base.SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // The release sits in finally so the COM data source is freed even if showing
                    // the message throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(productionOrderDataSource);
                }
            }
        }
    }
}
