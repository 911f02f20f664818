/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so this handler
 * adds no behaviour at menu clicks or form data add, update, delete and load.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No base call is made, so any base-class work for these hooks is skipped, and itemEvent
        /// is left unchanged despite being passed by ref.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
