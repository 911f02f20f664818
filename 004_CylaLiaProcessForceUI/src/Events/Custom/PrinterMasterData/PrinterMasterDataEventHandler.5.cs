/*
 * Item-event handler for forms of type "DORBEFEN_PrintMstData", adding no handling beyond this
 * form filter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public PrinterMasterDataEventHandler()
        {
        }

        /// <summary>
        /// Exact, case-sensitive match on the form type; other forms are skipped.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
