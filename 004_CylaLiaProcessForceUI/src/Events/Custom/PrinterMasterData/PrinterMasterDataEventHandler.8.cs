/*
 * Matches item events only by the exact, case-sensitive form type DORBEFEN_PrintMstData; nothing
 * else is overridden, so any handling comes from ApplicationItemEvent.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

#pragma warning disable CS0169

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    [Log]
    internal class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public PrinterMasterDataEventHandler() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
