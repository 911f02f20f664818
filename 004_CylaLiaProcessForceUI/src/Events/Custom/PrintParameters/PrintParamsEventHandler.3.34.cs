/*
 * Overrides five before-event hooks of ApplicationItemEvent, each with an empty body that neither
 * reads itemEvent nor calls the base method, so any base behaviour for these events does not run.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region MatrixLoadBefore
        /// <summary>
        /// Because the body is empty, the ref itemEvent returns to the caller unchanged; the other
        /// four overrides behave the same way.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
