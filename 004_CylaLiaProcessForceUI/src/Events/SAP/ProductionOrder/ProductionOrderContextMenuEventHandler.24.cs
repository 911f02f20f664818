/*
 * Cancels two context-menu commands (UIDs 5922 and 5923) on forms registered through
 * EnableEvent("65211") when the OWOR header row has a nonzero U_MnfOrdDocEntry. Only the
 * before-click stage is overridden, so the check runs before the command itself.
 */
using System;
using CylaLia.Core.DI.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Menu;
using CylaLia.ProcessForce.DI.DataAccess.DataAdapters;
using SAPbouiCOM;
using MenuEvent = CylaLia.Core.DI.MenuEvent;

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
            if (menuEvent.MenuUID == "5922"
                || menuEvent.MenuUID == "5923"
            )
            {
                var dbdatasource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
               
                // Reads row 0 of OWOR and trims it, so a value padded with blanks still counts as
                // empty.
                var mnfDocEntry = dbdatasource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    // An empty value and "0" both mean no link, so only a value such as "15"
                    // blocks the command.
                    if (!string.IsNullOrEmpty(mnfDocEntry) && mnfDocEntry!="0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        // BubbleEvent is passed by value, so the base-class setter is what cancels
                        // the click.
                        this.SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // Runs in finally, so the COM reference is freed even if showing the message
                    // throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbdatasource);
                }
            }
        }
    }
}
