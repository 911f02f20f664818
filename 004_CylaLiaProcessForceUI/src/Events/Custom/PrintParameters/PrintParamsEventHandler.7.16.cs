/*
 * Subclasses the item-event base type and overrides its after-event hooks for gaining focus,
 * losing focus, combo selection, click and double-click, each with an empty body, so none of these
 * events runs any code here.
 */
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    [ExtremeLogging]
    internal class PrintParamsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// None of these overrides reads FormUID or reads or changes the itemEvent passed by ref.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent) {

        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent) {

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) {

        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent) {

        }
    }
}
