/*
 * Counts the complete rows of a test-results table and sorts them into passed or failed against
 * criteria read from the form. GetStatistics first flushes the matrix, then reads the reference
 * code, expression and bounds from the form's user data sources. It then walks the table: a
 * non-empty reference code means each row is judged by an exact code match, otherwise the row's
 * numeric Value is compared with the bounds. The three counts come back in a Statistics object.
 */
using System;
using System.Globalization;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        internal static Statistics GetStatistics(Form form, Matrix matrix, DataTable dataTable)
        {
            int total = 0;
            int passed = 0;
            int failed = 0;
            // Pushes the matrix's cell edits into its bound data source, so the row values read
            // below include edits the user has not yet saved.
            matrix.FlushToDataSource();
            string refCode = GetUserDataSourceValue(form, "RefCode");
            // When RefCode is filled, the expression and both bounds are ignored for every row.
            bool byRefCode = !string.IsNullOrEmpty(refCode);
            string expression = GetUserDataSourceValue(form, "Expression");
            // Both bounds are parsed even in reference-code mode, using invariant culture, so a
            // decimal point is expected; text that is not a number makes Convert throw before any
            // row is counted.
            double valueFrom = Convert.ToDouble(GetUserDataSourceValue(form, "ValueFrom"), CultureInfo.InvariantCulture);
            double valueTo = Convert.ToDouble(GetUserDataSourceValue(form, "ValueTo"), CultureInfo.InvariantCulture);
            int rows = dataTable.Rows.Count;
            for (int index = 0; index < rows; index++)
            {
                dynamic date = dataTable.GetValue("Date", index);
                dynamic time = dataTable.GetValue("Time", index);
                dynamic insCode = dataTable.GetValue("InsCode", index);
                // Rows without a real date (MinValue and MaxValue are rejected), a time or an
                // InsCode are skipped entirely and do not count toward any total.
                if (date != DateTime.MinValue && date != DateTime.MaxValue && !string.IsNullOrEmpty(time) && !string.IsNullOrEmpty(insCode))
                {
                    total++;
                    if (byRefCode)
                    {
                        // Exact, case-sensitive string comparison.
                        if (refCode == GetDataTableValue(form, "RefCode", index))
                        {
                            passed++;
                        }
                        else
                        {
                            failed++;
                        }
                    }
                    else
                    {
                        double value = Convert.ToDouble(GetDataTableValue(form, "Value", index), CultureInfo.InvariantCulture);
                        // BT is inclusive at both ends: with ValueFrom 2 and ValueTo 5, a value of
                        // 5 passes and 5.1 fails.
                        if (expression == "BT")
                        {
                            if (valueFrom <= value && value <= valueTo)
                            {
                                passed++;
                            }
                            else
                            {
                                failed++;
                            }
                        }
                        else if (expression == "EQ")
                        {
                            // Exact double equality, so a stored 0.1 + 0.2 would not equal 0.3.
                            if (valueFrom == value)
                            {
                                passed++;
                            }
                            else
                            {
                                failed++;
                            }
                        }
                        else if (expression == "NE")
                        {
                            if (valueFrom != value)
                            {
                                passed++;
                            }
                            else
                            {
                                failed++;
                            }
                        }
                        else if (expression == "GT")
                        {
                            // ValueFrom sits on the left, so GT passes when the row value exceeds
                            // it: with ValueFrom 10, a value of 12 passes and 10 fails. ValueTo is
                            // used only by BT.
                            if (valueFrom < value)
                            {
                                passed++;
                            }
                            else
                            {
                                failed++;
                            }
                        }
                        else if (expression == "GE")
                        {
                            if (valueFrom <= value)
                            {
                                passed++;
                            }
                            else
                            {
                                failed++;
                            }
                        }
                        else if (expression == "LT")
                        {
                            // LT passes when the row value is below ValueFrom: with ValueFrom 10,
                            // a value of 9 passes.
                            if (valueFrom > value)
                            {
                                passed++;
                            }
                            else
                            {
                                failed++;
                            }
                        }
                        else if (expression == "LE")
                        {
                            if (valueFrom >= value)
                            {
                                passed++;
                            }
                            else
                            {
                                failed++;
                            }
                        }
                    }
                }
            }
            // Passed plus Failed equals Total, except in numeric mode with an expression outside
            // the seven codes, where rows add only to Total.
            return new Statistics { Total = total, Passed = passed, Failed = failed };
        }
    }
}
