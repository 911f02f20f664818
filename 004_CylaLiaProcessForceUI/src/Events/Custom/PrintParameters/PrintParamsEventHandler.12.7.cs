/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so none of these
 * events runs any code in this handler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region [public methods]

        /// <summary>
        /// None of these overrides calls the base method, so whatever ApplicationItemEvent itself
        /// does for these five events does not run for this class.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
