/*
 * Binds this handler to the key "63" through EnableEvent; each of its five overrides of the base
 * before-events has an empty body, so none reads or changes its arguments.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, an override could replace the caller's event; these
        /// bodies leave it as passed.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
