namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller, the QC test screen's data handler, which asks it before a test is
    // updated to closed (CL): 0 nothing to report, 1 some properties still have their result to be
    // determined, 2 the test's own status is not specified. A line's result to be determined is the
    // pass/fail code T (the general settings' default property test status, 001); the test's is TD
    // (its default in 001) or none.
    public partial interface IQualityControlTest2
    {
        int CheckIfTestStatusOfQCTestIsCorrect();
    }

    public partial class QualityControlTest2
    {
        public int CheckIfTestStatusOfQCTestIsCorrect()
        {
            foreach (IQualityControlTest2TestResults line in TestResults)
                if (line.U_PassFail == "T") return 1;
            foreach (IQualityControlTest2ItemProperties line in ItemProperties)
                if (line.U_PassFail == "T") return 1;
            return string.IsNullOrEmpty(U_TestStatus) || U_TestStatus == "TD" ? 2 : 0;
        }
    }
}
