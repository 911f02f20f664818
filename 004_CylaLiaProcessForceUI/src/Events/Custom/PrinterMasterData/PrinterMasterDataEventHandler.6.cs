/*
 * Claims item events from forms whose FormTypeEx is DORBEFEN_PrintMstData, with no handling of its
 * own.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    internal class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public PrinterMasterDataEventHandler()
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String Equals is ordinal and case-sensitive, so the form type must match exactly.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_PrintMstData");
        }
    }
}
