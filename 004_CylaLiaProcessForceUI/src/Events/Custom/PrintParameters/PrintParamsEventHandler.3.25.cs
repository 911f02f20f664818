/*
 * Overrides five before-event hooks of the application item-event base, each with an empty body,
 * so none of them runs the base implementation or any logic of its own.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.SAP.Forms;
using CylaLia.ProcessForce.UI.SAP.Forms.Events;

using NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Holds no state. Each hook gets the form ID and the event by reference, but leaves the event
    /// unchanged.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {            
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Any code added to one of these hooks runs before the base event is processed and may
        /// change the event it was passed.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
