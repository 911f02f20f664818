using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for form type DORBEFEN_PrintMstData, so item events from every other form
        /// are ignored. The match is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool isPrintMstData = itemEvent.FormTypeEx == "DORBEFEN_PrintMstData";
            return isPrintMstData;
        }
    }
}
