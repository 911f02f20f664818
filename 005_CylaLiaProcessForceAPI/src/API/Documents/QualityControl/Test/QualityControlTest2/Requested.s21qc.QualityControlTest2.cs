using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its callers, the QC test tools (QualityControlTestTools.3), which set the current
    // test result or item property line's result status after its tested value or reference code
    // changes and then colour the line. The rule is the one the multiple test results screen applies
    // to each result (MultipleTestResultsManager.ColorRows / IsPassed): a line with a reference code
    // passes when the tested reference code is that code (with none tested yet it stays as it is);
    // otherwise the tested value is compared with the expression's limits (BT both inclusive; an
    // expression without limits fails, as there).
    public partial class QualityControlTest2TestResults
    {
        public void SetResultStatus()
        {
            U_PassFail = QualityControlTest2ResultStatus.Of(U_RefCode, U_TestedRefCode, U_Expression, U_RangeValueFrom, U_RangeValueTo, U_TestedValue, U_PassFail);
        }
    }

    public partial class QualityControlTest2ItemProperties
    {
        public void SetResultStatus()
        {
            U_PassFail = QualityControlTest2ResultStatus.Of(U_RefCode, U_TestedRefCode, U_Expression, U_RangeValueFrom, U_RangeValueTo, U_TestedValue, U_PassFail);
        }
    }

    internal static class QualityControlTest2ResultStatus
    {
        // A judgement: the line's one-letter pass/fail codes are the passed (P) and failed (F) codes of
        // 001's batch QC status (OBTN U_QCStatus); no file gives the line's own.
        internal const string Passed = "P", Failed = "F";

        internal static string Of(string refCode, string testedRefCode, ConditionType expression, double from, double to, double value, string current)
        {
            if (!string.IsNullOrEmpty(refCode))
                return string.IsNullOrEmpty(testedRefCode) ? current : testedRefCode == refCode ? Passed : Failed;
            bool passed;
            switch (expression)
            {
                case ConditionType.ctBetween: passed = from <= value && value <= to; break;
                case ConditionType.ctEqual: passed = from == value; break;
                case ConditionType.ctNotEqual: passed = from != value; break;
                case ConditionType.ctGreaterThan: passed = from < value; break;
                case ConditionType.ctGreaterThanOrEqual: passed = from <= value; break;
                case ConditionType.ctLessThan: passed = from > value; break;
                case ConditionType.ctLessThanOrEqual: passed = from >= value; break;
                default: passed = false; break;
            }
            return passed ? Passed : Failed;
        }
    }
}
