namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    public partial class OperationTimeRecordingsAdjustmentForm
    {
        /// <summary>
        /// The form type this initializer registers (its [LoadForm]); the static series lookup
        /// names it as the document whose default series it reads.
        /// </summary>
        internal new const string FormTypeEx = "DORBEFEN_OperTRecAdj";
    }
}
