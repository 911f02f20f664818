/*
 * Limits data events to forms whose type string is 1474000005. Returning false for other forms
 * keeps this handler out of their events. It defines only this filter and no handling of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.Core.Config;
using CylaLia.ProcessForce.API.Items.Structures;
using DataTable = System.Data.DataTable;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Associates;
using CylaLia.ProcessForce.UI.Events.Helpers.Exception;
using CylaLia.ProcessForce.Core.Diagnostics;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.CylaLia;


namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [log("T3", "More Detailed")]
    [log("T4", "More Detailed")]
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceDataEventHandler : ApplicationDataEvent
    {
        public InventoryOpeningBalanceDataEventHandler()
        {
        }
        /// <summary>
        /// Uses string equality, which is exact and case-sensitive, so a different value or a null
        /// type gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "1474000005";
        }


    }
}
