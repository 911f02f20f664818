/*
 * Stops two menu commands, "5922" and "5923", when the open form's record is tied to a
 * manufacturing document. It reads U_MnfOrdDocEntry from the first row of the "OWOR" data source.
 * If that value is set, it shows a status bar error and calls SetBubbleEvent(false). It then
 * releases the COM data source.
 */
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ProductionOrderContextMenuEventHandler()
        {
        }

        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                var datasource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                var ManufacturingDocumentEntry = datasource.GetValue("U_MnfOrdDocEntry", 0).Trim();

                try
                {
                    // An empty string or "0" means there is no linked document. For example, " 12
                    // " trims to "12" and blocks the command, while "0" lets it run.
                    if (!string.IsNullOrEmpty(ManufacturingDocumentEntry) && ManufacturingDocumentEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // The release is in finally, so the COM reference is freed even if the message
                    // call throws.
                    Memory.ReleaseComObject(datasource);
                }
            }
        }
    }
}
