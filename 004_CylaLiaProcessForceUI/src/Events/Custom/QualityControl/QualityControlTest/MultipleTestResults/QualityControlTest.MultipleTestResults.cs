/*
 * Computes and displays pass/fail statistics for the rows of a multiple-test-results matrix, and
 * colors rows or toggles the transfer checkbox from the same filter fields. GetStatistics reads
 * the reference code, comparison expression and value bounds from the form's user data sources and
 * tallies each complete row. SetStatistics then turns the tallies into two vertical bars and
 * percentage labels. Each UI helper takes COM objects from the form and releases them in a finally
 * block, so the objects are freed even when an assignment throws.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    using System;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Tools.MultipleTestResults;
    using CylaLia.Core.DI.Database;
    using CylaLia.ProcessForce.Core;
    using CylaLia.ProcessForce.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Events.Custom.Base;
    using System.Globalization;
    using CylaLia.ProcessForce.Models.Factories;

    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Gets statistics table based on data table and basic filtering criteria.
        /// </summary>
        /// <param name="form">Form to be filtered.</param>
        /// <param name="matrix">Form's matrix.</param>
        /// <param name="dataTable">Data table which will be filtered.</param>
        /// <returns>A statistics object.</returns>
        internal static Statistics GetStatistics(Form form, Matrix matrix, DataTable dataTable)
        {
            // A row counts toward total only when complete. With an expression not handled by the
            // switch, the row lands in neither passed nor failed, so Passed + Failed can be less
            // than Total.
            int total = 0, passed = 0, failed = 0;

            // Pushes values edited in the matrix into its bound data source, so the lookups below
            // see the user's latest input rather than stale data.
            matrix.FlushToDataSource();
            
            string refCode = GetUserDataSourceValue(form, "RefCode");
            // A non-empty reference code selects independent mode, which compares reference codes
            // and ignores the expression and both numeric bounds.
            bool isIndependent = !string.IsNullOrEmpty(refCode);
            string expression = GetUserDataSourceValue(form, "Expression");
            // Bounds are parsed with the invariant culture, so a decimal point is expected
            // whatever the user's regional settings.
            double valueFrom = Convert.ToDouble(GetUserDataSourceValue(form, "ValueFrom"), CultureInfo.InvariantCulture);
            double valueTo = Convert.ToDouble(GetUserDataSourceValue(form, "ValueTo"), CultureInfo.InvariantCulture);

            for (int row = 0, rows = dataTable.Rows.Count; row < rows; row++)
            {                
                dynamic date = dataTable.GetValue("Date", row);
                dynamic time = dataTable.GetValue("Time", row);
                dynamic insCode = dataTable.GetValue("InsCode", row);


                // Rows with a sentinel date or an empty time or code are skipped entirely and are
                // not counted in total.
                if (date != DateTime.MinValue && date != DateTime.MaxValue &&
                    !string.IsNullOrEmpty(time) && !string.IsNullOrEmpty(insCode))
                {
                    total++;

                    if (isIndependent)
                    {
                        if (GetDataTableValue(form, "RefCode", row) == refCode)
                            passed++;
                        else
                            failed++;
                    }
                    else
                    {
                        // The measured value is tested against the bounds. Example: expression
                        // "BT" with bounds 5 and 10 and a value of 7 passes, while 11 fails.
                        double value = Convert.ToDouble(GetDataTableValue(form, "Value", row), CultureInfo.InvariantCulture);

                        switch (expression)
                        {
                            case "BT":
                                if (valueFrom <= value && value <= valueTo)
                                    passed++;
                                else
                                    failed++;
                                break;
                            case "EQ":
                                if (valueFrom == value)
                                    passed++;
                                else
                                    failed++;
                                break;
                            case "NE":
                                if (valueFrom != value)
                                    passed++;
                                else
                                    failed++;
                                break;
                            // The comparison reads with the bound on the left, so "GT" passes when
                            // the value exceeds valueFrom. Every case after "BT" ignores valueTo.
                            case "GT":
                                if (valueFrom < value)
                                    passed++;
                                else
                                    failed++;
                                break;
                            case "GE":
                                if (valueFrom <= value)
                                    passed++;
                                else
                                    failed++;
                                break;
                            // Passes when the value is below valueFrom. For example, bound 5 and
                            // value 3 passes.
                            case "LT":
                                if (valueFrom > value)
                                    passed++;
                                else
                                    failed++;
                                break;
                            case "LE":
                                if (valueFrom >= value)
                                    passed++;
                                else
                                    failed++;
                                break;
                        }
                    }
                }
            }

            return new Statistics()
            {
                Total = total,
                Passed = passed,
                Failed = failed
            };
        }

        /// <summary>
        /// Either makes transfer checkbox checked and disabled or restores default look.
        /// </summary>
        /// <param name="form">Form which will be checked against.</param>
        /// <param name="isEqual">Either it's equal or not.</param>
        private static void SetTransferCheckBox(Form form, bool isEqual)
        {
            // The checkbox item and its bound user data source are fetched separately, because
            // enabling the item and changing its value are independent operations.
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var trnsCbxUsr = userDataSources.Item("Transfer");
            var items = form.Items;
            var Item = items.Item("TransCbx");
            
            try
            {
                // When disabled, the checkbox value is also forced to "N", so a previously checked
                // value cannot remain while the control is locked.
                if(isEqual)
                {
                    Item.Enabled = false;
                    trnsCbxUsr.ValueEx = "N";
                }
                else
                    Item.Enabled = true;
            }
            finally
            {
                // Releases every COM wrapper obtained above, in roughly reverse order of
                // acquisition.
                Memory.ReleaseComObject(Item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(trnsCbxUsr);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Sets up form statistics based on statistics object.
        /// </summary>
        internal static void SetStatistics(Form Form, Statistics statistics)
        {
            var items = Form.Items;

            var passPic = items.Item("PassImg");
            var failPic = items.Item("FailImg");

            var passPrcItem = items.Item("PassPrcLbl");
            var passPrc = passPrcItem.Specific as StaticText;

            var failPrcItem = items.Item("FailPrcLbl");
            var failPrc = failPrcItem.Specific as StaticText;

            try
            {
                // The baseline for both bars sits 16 pixels above the pass percentage label. Bars
                // grow upward from it, so a taller bar gets a smaller Top.
                int top = passPrcItem.Top - 16;

                // A zero total would divide by zero below, so both bars collapse to one pixel and
                // both labels show zero.
                if (statistics.Total == 0)
                {
                    passPic.Top = top;
                    passPic.Height = 1;
                    failPic.Top = top;
                    failPic.Height = 1;

                    passPrc.Caption = "0.00 %";
                    failPrc.Caption = "0.00 %";

                    return;
                }

                // The cast to double avoids integer division. Example: 3 passed of 8 gives 37.5.
                double passedPercent = (double)(statistics.Passed) / statistics.Total * 100.0;
                double failedPercent = (double)(statistics.Failed) / statistics.Total * 100.0;

                // Bar height in pixels equals the percentage truncated to an integer, so 37.5
                // gives 37 and a full pass is 100 pixels tall.
                int passedHeight = (int)passedPercent;
                int failedHeight = (int)failedPercent;

                // A zero-height picture is bumped to one pixel, the same minimum used for an empty
                // result.
                if (passedHeight == 0)
                    passedHeight = 1;
                if (failedHeight == 0)
                    failedHeight = 1;

                passPic.Top = top - passedHeight;
                passPic.Height = passedHeight;

                failPic.Top = top - failedHeight;
                failPic.Height = failedHeight;

                // Labels keep two decimals, so 37.5 shows as "37.50%". The group and decimal
                // separators follow the current culture.
                passPrc.Caption = string.Format("{0:N2}%", passedPercent);
                failPrc.Caption = string.Format("{0:N2}%", failedPercent);
            }
            finally
            {
                Memory.ReleaseComObject(failPrc);
                Memory.ReleaseComObject(failPrcItem);
                Memory.ReleaseComObject(passPrc);
                Memory.ReleaseComObject(passPrcItem);
                Memory.ReleaseComObject(failPic);
                Memory.ReleaseComObject(passPic);
                Memory.ReleaseComObject(items);
            }
        }

        private void ColorRow(Form form, Matrix matrix, DataTable dataTable, int rowNo, string testedRefCode)
        {
            // Taken from the matrix and released in the finally block once the row color is set.
            CommonSetting settings = matrix.CommonSetting;

            try
            {
                string refCode = GetUserDataSourceValue(form, "RefCode");

                // A row whose tested reference code matches the form's reference code gets one
                // background, and any other row gets the other. Each color packs three byte
                // components as first + second × 256 + third × 65536.
                if (testedRefCode == refCode)
                    settings.SetRowBackColor(rowNo, 198 + 250 * 256 + 163 * 65536);
                else
                    settings.SetRowBackColor(rowNo, 241 + 150 * 256 + 131 * 65536);
            }
            finally
            {
                Memory.ReleaseComObject(settings);
            }
        }

        private void ColorRow(Form form, Matrix matrix, CommonSetting settings, DataTable dataTable, PItemEvent itemEvent)
        {
            ColorRow(form, matrix, settings, dataTable, itemEvent.Row);
        }
    }
}
