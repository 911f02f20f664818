/*
 * Overrides five pre-event hooks of ApplicationItemEvent with empty bodies: print, print data,
 * report editing, choose-from-list and right-click. None of them calls the base implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Forms;

using CylaLia.Core.Application;
using CylaLia.Core.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    class PrintParamsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// The ref itemEvent is never modified, so the caller gets it back exactly as it was passed
        /// in.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent) {
		}

		public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent) {
		}

		public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent) {
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
        }

		public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent) {
		}
	}
}
