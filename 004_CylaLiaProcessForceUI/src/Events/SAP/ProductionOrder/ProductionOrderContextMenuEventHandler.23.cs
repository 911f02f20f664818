/*
 * Stops two menu commands on the form from running when the form's OWOR data source has a value in
 * U_MnfOrdDocEntry that is neither empty nor "0". It reads that field from row 0, shows an error
 * on the status bar and cancels the command with SetBubbleEvent(false). The data source COM object
 * is released in a finally block, even when the message call throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.BusinessObjects.Projects;
using System;
using CylaLia.ProcessForce.API.BusinessObjects;
using CylaLia.ProcessForce.Native.UI;
using SAPbouiCOM;
using UDO = CylaLia.ProcessForce.API.BusinessObjects.UDO;
using HR = CylaLia.ProcessForce.API.HumanResources;
using ED = CylaLia.ProcessForce.API.BusinessObjects.EmployeesDays;
using DBTool = CylaLia.ProcessForce.Database.Tools.StringTools;
using DBSettings = CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only menu IDs "5922" and "5923" are checked, and every other menu click passes
            // through unchanged.
            if (menuEvent.MenuUID == "5922"
                || menuEvent.MenuUID == "5923")
            {
                var docEntryColumn = menuEvent.CurrentForm.DataSources.DBDataSources.Item("OWOR");
                // The value is trimmed before the test, so " 17 " becomes "17" and blocks the
                // command, while "" or "0" lets it run.
                var mnfOrdDocEntry = docEntryColumn.GetValue("U_MnfOrdDocEntry", 0).Trim();
                try
                {
                    if (!string.IsNullOrEmpty(mnfOrdDocEntry) && mnfOrdDocEntry != "0")
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProductionOrderReceiptIssueCannot");
                        // BubbleEvent is passed by value, so the command is cancelled through this
                        // call and not by assigning the parameter.
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docEntryColumn);
                }
                
            }
        }

    }
}
