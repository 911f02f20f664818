/*
 * Stops two menu commands on forms whose OWOR data source holds a nonzero U_MnfOrdDocEntry. Before
 * the click runs, it reads that field from row 0; if it is filled, it shows an error and cancels
 * the event through SetBubbleEvent(false). The data source COM object is released in a finally
 * block whether or not the check blocks the command.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Data;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log(AttributeExclude = true)]
        public ProductionOrderContextMenuEventHandler()
        {
        }
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only menu ids "5922" and "5923" are checked, and any other menu passes through
                // unchanged.
                if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
                {
                    var dbSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    // Trimming makes a whitespace-only value count as empty.
                    var ProductionOrderDocumentEntryString = dbSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {
                        // Example: "" or "0" lets the command run, while "17" blocks it.
                        if (!string.IsNullOrEmpty(ProductionOrderDocumentEntryString) && ProductionOrderDocumentEntryString != "0")
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // Runs even if showing the message throws, so the COM reference is still
                        // released.
                        Memory.ReleaseComObject(dbSource);
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }

        }
    }
}
