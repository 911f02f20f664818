/*
 * Item-event handler that takes part only for DORBEFEN_PrintMstData forms. It adds nothing beyond
 * that form-type filter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    [CatchException]
    internal class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public PrinterMasterDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_PrintMstData");
        }
    }
}
