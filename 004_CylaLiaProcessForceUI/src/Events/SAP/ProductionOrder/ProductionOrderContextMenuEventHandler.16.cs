/*
 * Blocks two context-menu commands on forms of type 65211 when the order's OWOR data source
 * carries a nonzero U_MnfOrdDocEntry, showing a status-bar error and cancelling the click before
 * the command runs. The value comes from row 0 of the data source and is trimmed, so a blank or
 * "0" entry lets the command proceed. The data-source COM wrapper is released in a finally block
 * whether or not the click is cancelled.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using Framework = CylaLia.Core.DI.Framework;
using CylaLia.ProcessForce.AddOn.Resources.Translations.UI;
using CylaLia.Core.DI;
using StatusBarTools = CylaLia.Core.UI.Tools.StatusBarTools;
using CylaLia.ProcessForce.AddOn.Resources.Translations;
using BaseCore.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
                {
                    // Only the two listed menu IDs fetch the data source; any other menu click
                    // passes through untouched.
                    DBDataSource dBDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    String mnfOrdDocEntry = dBDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {                        
                        // Example: "  42 " trims to "42" and cancels the click, while "0" or ""
                        // lets it proceed.
                        if (!String.IsNullOrEmpty(mnfOrdDocEntry) && mnfOrdDocEntry != "0")
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            // Setting the bubble flag to false stops the command from going ahead
                            // after this before-click handler.
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dBDataSource);
                    };
                }
            }
            catch (Exception) { throw; }
        }
    }
}
