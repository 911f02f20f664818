namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction
{
    internal partial class NcmrTransactionForm
    {
        // Set when the form opens from a quality control test (with the test's values copied in);
        // the data handler then links the added transaction to that test, and clears it.
        public static bool IsTriggeredByQualityControlTest { get; set; }
    }
}
