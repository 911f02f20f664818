/*
 * Claims item events only from forms whose FormTypeEx equals UIManager.DORBEFEN_PrintMstData, and
 * overrides no event callback of its own.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UIManager.DORBEFEN_PrintMstData;
        }
    }
}
