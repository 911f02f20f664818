/*
 * Subclasses ApplicationItemEvent and overrides five before-stage hooks (menu click and form data
 * add, update, delete and load) with empty bodies, so none of them calls the base implementation
 * or does any work.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because the body is empty, the itemEvent passed by ref goes back to the caller
        /// unchanged.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
