/*
 * Cancels the menu commands "5922" and "5923" on forms of type "65211" when the production order
 * is linked to another document. It reads "U_MnfOrdDocEntry" from the "OWOR" data source. If that
 * value is set and is not "0", it shows an error message and sets the bubble flag to false.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Tools;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler:ApplicationContextMenuEvent
    {
        public ProductionOrderContextMenuEventHandler() { }
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only these two menu UIDs are checked, and all other menu clicks pass through
                // unchanged.
                if (menuEvent.MenuUID == "5922"
                    || menuEvent.MenuUID == "5923")
                {
                    var oor_document = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                    // The value comes from row 0 of the data source, and Trim makes a blank field
                    // compare as empty.
                    var subprocess_docnum = oor_document.GetValue("U_MnfOrdDocEntry", 0).Trim();
                    try
                    {
                        // For example, "15" cancels the command, while "" or "0" lets it continue.
                        if (!string.IsNullOrEmpty(subprocess_docnum) && subprocess_docnum != "0")
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                            SetBubbleEvent(false);
                        }
                            
                    }
                    finally 
                    {
                        // The finally block frees the COM data source even when the check or the
                        // message call throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oor_document);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
