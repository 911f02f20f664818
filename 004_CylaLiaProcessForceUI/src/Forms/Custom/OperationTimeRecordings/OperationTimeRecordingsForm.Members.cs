namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    public partial class OperationTimeRecordingsForm
    {
        /// <summary>
        /// The form type this initializer registers (its [LoadForm]); the static series lookup
        /// names it as the document whose default series it reads.
        /// </summary>
        internal new const string FormTypeEx = "DORBEFEN_OperTimeRec";
    }
}
