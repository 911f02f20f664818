using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.AddOnInstall;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataEventHandler : ApplicationItemEvent
    {
        public PrinterMasterDataEventHandler()
        {
        }

        /// <summary>
        /// Claims item events only when the form type is exactly "DORBEFEN_PrintMstData". The
        /// comparison is case-sensitive, so any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
