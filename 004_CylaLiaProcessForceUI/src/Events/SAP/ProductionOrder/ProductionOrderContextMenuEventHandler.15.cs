/*
 * Blocks two menu commands on forms of type 65211 when the order's U_MnfOrdDocEntry field is set.
 * Before either command runs, OnMenuClickBefore reads that field from the form's OWOR data source.
 * If the value is neither empty nor "0", it shows an error and stops the event from bubbling, so
 * the command does not go ahead.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Plugins;
using CylaLia.ProcessForce.UI.Events.Routers;
using SAPbobsCOM;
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
            try
            {
                if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
                {
                    DBDataSource dbDataSource = null;
                    string mnfOrdDocEntry;
                    dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    // Row 0 is the form's current record, and Trim strips whitespace so that a
                    // blank field tests as empty.
                    mnfOrdDocEntry = dbDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {
                        // "0" counts the same as empty, so only a real entry cancels the command.
                        if (!string.IsNullOrEmpty(mnfOrdDocEntry) && mnfOrdDocEntry != "0")
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            this.SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // The release sits in finally so the COM reference is freed even when the
                        // check throws.
                        Memory.ReleaseComObject(dbDataSource);
                    }
                }
            }
            finally
            {
            }
        }
    }
}
