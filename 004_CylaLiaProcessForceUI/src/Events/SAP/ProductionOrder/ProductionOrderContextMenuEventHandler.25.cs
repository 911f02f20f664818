/*
 * Blocks two menu commands on forms of type 65211 when the current record is linked to a
 * manufacturing order. Before the click is processed, the handler reads U_MnfOrdDocEntry from the
 * first row of the OWOR data source. If that value holds a real entry, it shows an error on the
 * status bar and cancels the event.
 */
using System;
using System.ComponentModel.Composition;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.UI.Tools;
using CylaLia.ProcessForce.UI.Documents;
using CylaLia.Core.SystemForms;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ProductionOrderContextMenuEventHandler()
            : base()
        { }


        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
                {
                    var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    var prodDocEntry = dataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {
                        // An empty value or "0" both mean no link, so the command goes ahead; a
                        // value such as " 12 " trims to "12" and is blocked.
                        if (!string.IsNullOrEmpty(prodDocEntry) && prodDocEntry != "0")
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            SetBubbleEvent(false);
                        }

                    }
                    finally
                    {
                        // The data source COM object is released even if reading or checking the
                        // value throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            finally
            {

            }
        }

    }
}
