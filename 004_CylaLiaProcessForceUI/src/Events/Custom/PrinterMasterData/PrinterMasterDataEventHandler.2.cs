/*
 * Claims item events only for forms whose FormTypeEx exactly and case-sensitively equals
 * DORBEFEN_PrintMstData; HandleEvent returns false for all others.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx== "DORBEFEN_PrintMstData")
            {
                return true;
            }

            return false;
        }
    }
}
