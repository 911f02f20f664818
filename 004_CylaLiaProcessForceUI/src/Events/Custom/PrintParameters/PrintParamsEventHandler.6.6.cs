/*
 * Overrides the menu-click and the form data add, update, delete and load "before" handlers of
 * ApplicationItemEvent, each with an empty body, so these events run no custom work here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    internal class PrintParamsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// None of these overrides reads FormUID or changes the by-reference itemEvent.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent) {
        }
    }
}
