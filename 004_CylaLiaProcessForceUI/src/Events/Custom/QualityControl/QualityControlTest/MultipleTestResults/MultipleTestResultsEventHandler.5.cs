/*
 * Tallies the quality-control test results shown in a matrix into total, passed and failed counts
 * and writes them back to the form. The criteria come from the form's user data sources. If the
 * reference code is not empty, a row passes only when its own reference code matches it exactly.
 * Otherwise each row's numeric value is checked against the chosen operator and bounds. The counts
 * then go to the Statistics overload of SetStatistics and to SetTransferCheckBox.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Factories;
using CylaLia.ProcessForce.Tools.Extensions;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using CylaLia.ProcessForce.UI.Factories;
using CylaLia.ProcessForce.UI.Translations;
using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        internal static  void SetStatistics(SAPbouiCOM.Form form, SAPbouiCOM.Matrix matrix, DataTable dataTable)
        {
            try
            {
                int total = 0;
                int passed = 0;
                int failed = 0;
                   
                // Pushes edits still pending in the matrix into its data source, so rows that were
                // typed but not yet committed are included in the count below.
                matrix.FlushToDataSource();
                string refCode = GetUserDataSourceValue(form, "RefCode");
                bool isRefCode = !string.IsNullOrEmpty(refCode);
                string compareOperator = GetUserDataSourceValue(form, "Expression");
                // Bounds are parsed with the invariant culture, so "1.5" reads as one and a half
                // under any regional settings; a null value gives zero and an empty or malformed
                // string throws. Both bounds are parsed even when a reference code or a
                // single-bound operator leaves ValueTo unused.
                double valueFrom = Convert.ToDouble(GetUserDataSourceValue(form, "ValueFrom"), CultureInfo.InvariantCulture);
                double valueTo = Convert.ToDouble(GetUserDataSourceValue(form, "ValueTo"), CultureInfo.InvariantCulture);
                int noOfRowsInDatasource = dataTable.Rows.Count;

                for (int rowIndex = 0; rowIndex < noOfRowsInDatasource; ++rowIndex)
                {
                    dynamic checkDate = dataTable.GetValue("Date", rowIndex);
                    dynamic checkTime = dataTable.GetValue("Time", rowIndex);
                    dynamic inspectionCode = dataTable.GetValue("InsCode", rowIndex);
                    // A row counts only if it has a real date (neither DateTime.MinValue nor
                    // MaxValue), a non-empty time and an inspection code. Any other row is skipped
                    // and adds to no counter.
                    if (checkDate != DateTime.MinValue && checkDate != DateTime.MaxValue && !string.IsNullOrEmpty(checkTime) && !string.IsNullOrEmpty(inspectionCode))
                    {
                        ++total;
                        // If the operator is not one of the seven handled codes, a qualifying row
                        // adds to total but to neither passed nor failed.
                        if (!isRefCode)
                        {
                            double value = Convert.ToDouble(GetDataTableValue(form, "Value", rowIndex), CultureInfo.InvariantCulture);
                            // The bound is always the left-hand operand. With ValueFrom 5 and
                            // ValueTo 10, BT passes 5, 7 and 10 because both ends are inclusive,
                            // and fails 4.9.
                            if (compareOperator == "BT")
                            {
                                if (valueFrom <= value && value <= valueTo)
                                    ++passed;
                                else
                                    ++failed;
                            }
                            else if (compareOperator == "EQ")
                            {
                                if (valueFrom == value)
                                    ++passed;
                                else
                                    ++failed;
                            }
                            else if (compareOperator == "NE")
                            {
                                if (valueFrom != value)
                                    ++passed;
                                else
                                    ++failed;
                            }
                            else if (compareOperator == "GT")
                            {
                                // GT passes when the row value exceeds the bound: with ValueFrom
                                // 5, a value of 6 passes and 5 fails.
                                if (valueFrom < value)
                                    ++passed;
                                else
                                    ++failed;
                            }
                            else if (compareOperator == "GE")
                            {
                                if (valueFrom <= value)
                                    ++passed;
                                else
                                    ++failed;
                            }
                            else if (compareOperator == "LT")
                            {
                                // LT passes when the row value is below the bound: with ValueFrom
                                // 5, a value of 4 passes and 5 fails.
                                if (valueFrom > value)
                                    ++passed;
                                else
                                    ++failed;
                            }
                            else if (compareOperator == "LE")
                            {
                                if (valueFrom >= value)
                                    ++passed;
                                else
                                    ++failed;
                            }
                        }
                        else if (GetDataTableValue(form, "RefCode", rowIndex) == refCode)
                            ++passed;
                        else
                            ++failed;
                    }
                }
                // Hands the tallies to the overload that takes a Statistics object.
                SetStatistics(form, new Statistics()
                {
                    Total = total,
                    Passed = passed,
                    Failed = failed
                });
                SetTransferCheckBox(form, passed == failed);
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged, keeping the original stack trace.
                throw;
            }
        }
    }
}
