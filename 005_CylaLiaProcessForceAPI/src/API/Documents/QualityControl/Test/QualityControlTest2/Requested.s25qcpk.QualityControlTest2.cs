namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller, the QC test screen's combo handler (QualityControlTestEventHandler.3.3),
    // which calls it after a test result's or item property's pass/fail is picked, to recompute the
    // test's own status from the lines before they are coloured. A judgement, as no file gives the
    // rule: a failed line (F) fails the test (FL); when every line has passed (P) the test passes (PS);
    // otherwise it is still to be determined (TD); a test without lines keeps its status.
    public partial interface IQualityControlTest2
    {
        void SetQCTestsStatus();
    }

    public partial class QualityControlTest2
    {
        public void SetQCTestsStatus()
        {
            int lines = 0, passed = 0;
            foreach (IQualityControlTest2TestResults line in TestResults)
            {
                if (line.U_PassFail == QualityControlTest2ResultStatus.Failed) { U_TestStatus = "FL"; return; }
                lines++;
                if (line.U_PassFail == QualityControlTest2ResultStatus.Passed) passed++;
            }
            foreach (IQualityControlTest2ItemProperties line in ItemProperties)
            {
                if (line.U_PassFail == QualityControlTest2ResultStatus.Failed) { U_TestStatus = "FL"; return; }
                lines++;
                if (line.U_PassFail == QualityControlTest2ResultStatus.Passed) passed++;
            }
            if (lines > 0)
                U_TestStatus = passed == lines ? "PS" : "TD";
        }
    }
}
