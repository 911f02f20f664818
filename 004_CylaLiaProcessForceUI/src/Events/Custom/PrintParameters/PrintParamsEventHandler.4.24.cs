/*
 * Handles item events for a print-parameters form by overriding five "before" callbacks of
 * ApplicationItemEvent. Each override only forwards FormUID and the same itemEvent reference to
 * the base implementation, so behaviour matches the base class, and because itemEvent is passed by
 * ref, any change the base makes reaches the caller.
 */
using CylaLia.Core.UI.Events;
using DataModel = CylaLia.ProcessForce.API.DataModel;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.SummarySubforms.PrintParameters;
using CylaLia.ProcessForce.UI.SummarySubforms.Base;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Internal, so only code in this assembly can use it; it keeps no state of its own.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);

        }
        /// <summary>
        /// Whatever the base handler sets on itemEvent during closing is left as it is here.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);


        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);

        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);

        }
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);

        }
    }

}
