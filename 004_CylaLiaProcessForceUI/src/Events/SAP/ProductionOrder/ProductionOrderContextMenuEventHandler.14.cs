/*
 * Blocks two context-menu commands on the form registered under 65211 when the form's OWOR data
 * source links to a manufacturing order: it shows a status-bar error and stops the event, then
 * releases the data source COM object.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                SAPbouiCOM.DBDataSource productionOrderDBDataSource= menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                string manufacturingOrderDocEntry = productionOrderDBDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();

                try
                {
                    // The value comes from row 0 and is trimmed, so a blank field or "0" both
                    // count as no link and let the command proceed.
                    if (!string.IsNullOrEmpty(manufacturingOrderDocEntry) && manufacturingOrderDocEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // This sits in finally so the COM reference is freed even if showing the
                    // message throws.
                    Memory.ReleaseComObject(productionOrderDBDataSource);
                }
            }
        }
    }
}
