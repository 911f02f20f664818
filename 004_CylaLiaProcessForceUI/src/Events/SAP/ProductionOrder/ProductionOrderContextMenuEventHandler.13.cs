/*
 * Cancels two menu actions, 5922 and 5923, on the registered form when the production order's OWOR
 * data source holds a linked U_MnfOrdDocEntry value. In that case it shows an error on the status
 * bar instead of letting the action run.
 */
using System;
using CylaLia.Core.DI.Database.Recordset;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Accessors.ProductionOrderAccessors;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5922" || menuEvent.MenuUID == "5923")
            {
                var dbSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                // Only row 0 of the data source is read, and the value is trimmed, so a value of
                // only whitespace counts as empty.
                var documentId = dbSource.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    // Empty and "0" both mean no entry is set. For example, "0" lets the click
                    // proceed, while "15" blocks it.
                    if (!string.IsNullOrEmpty(documentId) && documentId != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        // Setting bubble to false cancels the menu action before SAP runs it.
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    // The data source is released in finally, so the COM reference is freed even
                    // if showing the message throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbSource);
                }
            }
        }
    }
}
