/*
 * Counts how many recorded test results in a data table pass or fail against the criteria held in
 * the form's user data sources. It then hands the counts to the Statistics overload of
 * SetStatistics and updates the transfer check box. Matrix edits are flushed first so that the row
 * values match what is on screen. When a reference code is set, rows are compared by code text.
 * Otherwise each numeric Value is tested against ValueFrom, with ValueTo used only for the BT
 * range.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BusinessLogic.QualityControl;
using CylaLia.ProcessForce.UI.Properties;
using SAPbouiCOM;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        internal static void SetStatistics(Form form, Matrix matrix, DataTable dataTable)
        {
            var total = 0;
            var passed = 0;
            var failed = 0;

            // Writes the matrix's displayed cells back to its bound data source, so the per-row
            // reads below see the user's latest edits rather than stale values.
            matrix.FlushToDataSource();

            var refCode = GetUserDataSourceValue(form, "RefCode");
            // A non-empty RefCode switches the whole loop to text matching, and the expression and
            // numeric bounds are then ignored.
            var isRefCode = !String.IsNullOrEmpty(refCode);
            var expression = GetUserDataSourceValue(form, "Expression");
            // Parsing uses the invariant culture, so the decimal separator is always a dot
            // whatever the user's locale; "2.5" reads as 2.5.
            var valueFrom = Convert.ToDouble(GetUserDataSourceValue(form, "ValueFrom"), CultureInfo.InvariantCulture);
            var valueTo = Convert.ToDouble(GetUserDataSourceValue(form, "ValueTo"), CultureInfo.InvariantCulture);

            for (int i = 0, count = dataTable.Rows.Count; i < count; i++)
            {
                // The cells are read as dynamic so the DateTime and string comparisons below bind
                // at run time to whatever type GetValue returns.
                dynamic date = dataTable.GetValue("Date", i);
                dynamic time = dataTable.GetValue("Time", i);
                dynamic insCode = dataTable.GetValue("InsCode", i);

                // Rows without a real date, a time or an InsCode are treated as empty and are left
                // out of every count.
                if (date != DateTime.MinValue && date != DateTime.MaxValue && !String.IsNullOrEmpty(time) && !String.IsNullOrEmpty(insCode))
                {
                    total++;

                    if (isRefCode)
                    {
                        var value = GetDataTableValue(form, "RefCode", i);
                        // The comparison is exact and case-sensitive, so "A1" does not match "a1".
                        if (value == refCode)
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
                        var value = Convert.ToDouble(GetDataTableValue(form, "Value", i), CultureInfo.InvariantCulture);

                        // BT is inclusive at both ends: with ValueFrom 1 and ValueTo 5, both 1 and
                        // 5 pass, while 5.01 fails.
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
                            // The bound is on the left, so GT passes when the row value exceeds
                            // ValueFrom: with ValueFrom 10, a value of 12 passes and 10 fails. LT
                            // and LE mirror this.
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
                                // An expression code not listed here still raises the total, but
                                // it adds to neither the passed nor the failed count, so total can
                                // exceed passed plus failed.
                                failed++;
                            }
                        }
                    }
                }
            }

            SetStatistics(form, new CylaLia.ProcessForce.Tools.MultipleTestResults.Statistics()
            {
                Total = total,
                Passed = passed,
                Failed = failed
            });

            SetTransferCheckBox(form, passed == failed);
        }
    }
}
