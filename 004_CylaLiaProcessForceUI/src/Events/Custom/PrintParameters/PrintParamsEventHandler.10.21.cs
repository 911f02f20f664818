/*
 * Overrides five after-event hooks of ApplicationItemEvent with empty bodies, so form resize, key
 * down, menu highlight, print and print data events end here with no action.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Events.Custom.PrintParameters;
using CylaLia.Core.UI.Forms.AddOnMenu;
using CylaLia.ProcessForce.UI.Events.Store;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Because no override calls the base method, these five events take their behaviour from these
    /// overrides and not from ApplicationItemEvent.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Both print hooks leave itemEvent untouched, even though it is passed by reference.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
