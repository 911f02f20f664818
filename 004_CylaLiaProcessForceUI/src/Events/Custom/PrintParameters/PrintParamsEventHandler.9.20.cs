/*
 * Overrides five form after-event callbacks (load, unload, activate, deactivate and close) with
 * empty bodies, so none of them acts on the form, and marks each override with AttributeExclude so
 * the LogInternal attribute is not applied to it.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PrintParameters;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Any event method not overridden here keeps the behaviour inherited from
    /// ApplicationItemEvent.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        [LogInternal(AttributeExclude = true)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogInternal(AttributeExclude = true)]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogInternal(AttributeExclude = true)]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogInternal(AttributeExclude = true)]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the other overrides, this leaves the ref itemEvent argument unchanged.
        /// </summary>
        [LogInternal(AttributeExclude = true)]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
