/*
 * Limits item events to forms whose type string is 1474000005. A false result for any other form
 * keeps this handler out of its events. Beyond this filter it defines no item handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.Core.Config;
using DataTable = System.Data.DataTable;
using CylaLia.ProcessForce.API.Items.Structures;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Associates;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Events.Helpers.Exception;
using CylaLia.ProcessForce.Core.Diagnostics;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.CylaLia;


namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [log("T3", "More Detailed")]
    [log("T4", "More Detailed")]
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceEventHandler : ApplicationItemEvent
    {

        public InventoryOpeningBalanceEventHandler() { }
        /// <summary>
        /// Exact, case-sensitive string equality, so a null or differently written type gives
        /// false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "1474000005";

        }

    }
}
