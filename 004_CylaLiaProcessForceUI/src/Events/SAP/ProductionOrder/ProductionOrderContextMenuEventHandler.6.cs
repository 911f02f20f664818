/*
 * Stops two context-menu commands, with IDs 5922 and 5923, on form type 65211 when the production
 * order is linked to a manufacturing order. Before the command runs, it reads U_MnfOrdDocEntry
 * from row 0 of the OWOR data source. Any value other than empty or "0" shows an error in the
 * status bar and sets bubbling to false. The data source's COM object is released in every case.
 */
using System;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.UDO;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.SAPForms.Resources;
using CylaLia.Core.Language;
using CylaLia.ProcessForce.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
	[EnableEvent("65211")]
    internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ProductionOrderContextMenuEventHandler()
            : base()
        {
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" ||
                                   menuEvent.MenuUID == "5923")
            {
                // The data source is only fetched for the two guarded menu IDs, so other menu
                // clicks are not affected.
                DBDataSource oWorDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");

                //check ManufacturingOrder
                string Document1DocEntry = oWorDataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    // Both empty and "0" mean no link. For example, "15" blocks the command and
                    // "0" lets it run.
                    if (!String.IsNullOrEmpty(Document1DocEntry) && Document1DocEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        // Setting bubbling to false stops SAP from carrying out the clicked menu
                        // command.
                        base.SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // The finally block releases the COM reference even if showing the error
                    // throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oWorDataSource);
                }
            }
        }


    }
}
