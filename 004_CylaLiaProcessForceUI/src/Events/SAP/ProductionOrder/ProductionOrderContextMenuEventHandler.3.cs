/*
 * Cancels the menu commands "5922" and "5923" on form "65211" when the OWOR data source's
 * U_MnfOrdDocEntry holds a linked entry, showing an error message instead.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;

    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    [EnableEvent("65211")]
    internal class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                // Row 0 is read, and trimming turns a blank value into an empty string.
                var MnfOrdDocEntry = dataSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    // An empty value or "0" lets the command run, while a value such as "12"
                    // blocks it.
                    if (!string.IsNullOrEmpty(MnfOrdDocEntry) && MnfOrdDocEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // Runs on every path, even if the check throws, so the COM data source is
                    // always released.
                    Memory.ReleaseComObject(dataSource);
                }
            }
        }
    }
}
