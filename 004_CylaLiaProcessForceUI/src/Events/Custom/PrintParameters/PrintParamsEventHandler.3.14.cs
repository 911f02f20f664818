/*
 * Subclasses ApplicationItemEvent and overrides five before-stage load, unload and activate events
 * with empty bodies, so none of these events runs any code for this handler.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so whatever ApplicationItemEvent does for
        /// these events is skipped here.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
