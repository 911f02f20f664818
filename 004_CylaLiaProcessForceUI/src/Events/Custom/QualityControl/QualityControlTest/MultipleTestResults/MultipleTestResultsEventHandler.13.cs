/*
 * Routes item events of one custom form type to this handler and passes each after-resize event on
 * to MultipleTestsResultsForm.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.CustomForms.QualityControl.QualityControlTest.MultipleTestResults;
using static CylaLia.ProcessForce.UI.Forms.CustomForms.QualityControl.QualityControlTestExecutionControl;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QCTMulTsRs")]
    internal class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the event is passed on; FormUID is not used here.
            MultipleTestsResultsForm.OnFormResizeAfter(itemEvent);
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals the same string given to the attribute; the
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCTMulTsRs";
        }
    }
}
