/*
 * Before either of the menu items "5922" or "5923" runs, the handler reads U_MnfOrdDocEntry from
 * row 0 of the form's OWOR data source. If that field holds a linked document entry, it shows the
 * error message "DORBEFEN_ProductionOrderReceiptIssueCannot" and cancels the event.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
                {
                    var datasource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");

                    var mnfOrderDocEntry = datasource.GetValue("U_MnfOrdDocEntry", 0).Trim();

                    try
                    {
                        // A blank value and "0" both mean no link, so the menu action goes ahead.
                        // For example, " 12 " trims to "12" and is blocked.
                        if (!String.IsNullOrEmpty(mnfOrderDocEntry) && mnfOrderDocEntry != "0")
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // The data source COM reference is released in the finally block, so it is
                        // freed even if reading or messaging throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
