/*
 * Subclasses ApplicationItemEvent and overrides five after-event callbacks (form load, unload,
 * activate, deactivate and close) with empty bodies, so none of these events leads to any work in
 * this handler.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Reports.PrintParameters;
using CylaLia.ProcessForce.UI.Forms.Custom.PrintParameters;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// None of these overrides calls the base method, so whatever the base class does for these
        /// events does not run through this class.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
