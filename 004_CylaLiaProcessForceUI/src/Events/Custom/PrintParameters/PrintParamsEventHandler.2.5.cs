/*
 * Overrides five before-event item callbacks of ApplicationItemEvent. Each override only hands the
 * form UID and the event, by reference, to the base implementation. Behaviour on each event is
 * therefore the base class's.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Forms.PrintParameters1;
using CylaLia.ProcessForce.API.ConventionDecoding.PrintParams;
using CylaLia.ProcessForce.API.Events;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using CylaLia.Core.Security;
using CylaLia.ProcessForce.Constants.Security;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, any change the base handler makes to the event, or
        /// to the reference itself, reaches the caller.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Adds no checks of its own before validation, so validation rules come only from the base
        /// handler.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
    }
}
