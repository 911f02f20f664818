/*
 * Overrides five before-stage form event hooks from ApplicationItemEvent with empty bodies, so
 * this handler runs no code for those events and never calls the base implementations.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler :ApplicationItemEvent
    {
        #region Events

        /// <summary>
        /// Each override leaves itemEvent untouched despite the ref parameter, so the caller gets
        /// it back unchanged.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
