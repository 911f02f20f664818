/*
 * Item events are accepted only from forms whose FormTypeEx is DORBEFEN_PrintMstData; the class
 * adds nothing beyond this filter.
 */
using CylaLia.Core.UI.Events;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PrintMstData";

        }
    }
}
