/*
 * Derives from ApplicationItemEvent and overrides five before-event hooks (menu click and form
 * data add, update, delete and load) with empty bodies, so none of them acts on the event here.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [LogPublicMethodsWithoutGetters]
    [NLog]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The body is empty, so itemEvent, though passed by ref, is left unchanged.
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
