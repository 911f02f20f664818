/*
 * Stops two menu commands on forms of type 65211 when the order header is linked to another
 * document. Before the click runs, it reads the U_MnfOrdDocEntry field from the OWOR data source.
 * If that field holds a link, it shows a translated error and cancels the event. Otherwise the
 * command goes ahead.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Translations;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ProductionOrderContextMenuEventHandler()
        {
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);

            // Only menu UIDs 5922 and 5923 are checked; any other menu click passes through after
            // the base call.
            switch (menuEvent.MenuUID)
            {
                case "5922":
                case "5923":
                    DBDataSource dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    // Row 0 of OWOR is the header record. The value is trimmed so a padded blank
                    // counts as empty.
                    string productionPreviewDocEntry = dbDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {
                        // Both an empty value and "0" mean no linked document, so the command may
                        // run.
                        if (!string.IsNullOrEmpty(productionPreviewDocEntry) && (productionPreviewDocEntry != "0"))
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            // Cancelling the bubble stops the application from carrying out the
                            // menu command.
                            SetBubbleEvent(false);
                        }
                    }finally
                    {
                        // The release happens in finally, so the data source reference is freed
                        // even if showing the message throws.
                        Memory.ReleaseComObject(dbDataSource);
                    }
                    break;
            }
        }
    }
}
