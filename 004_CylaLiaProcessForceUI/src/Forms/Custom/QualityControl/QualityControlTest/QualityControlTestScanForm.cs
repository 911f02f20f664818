namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    // Written from its caller, the QC test screen's "You can also" entries for a stock transfer or a
    // transfer request to or from the QC warehouse (QualityControlTestEventHandler.ComboSelect), which open
    // the QC test's scan screen. That screen (its form XML, what is scanned and which document it
    // makes) is in no file of the repository: the call refuses, and the caller shows the reason.
    internal static class QualityControlTestScanForm
    {
        internal static void CallScanForm()
        {
            throw new System.NotSupportedException("The QC test's scan screen is in no file of the repository.");
        }
    }
}
