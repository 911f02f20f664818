/*
 * Appends a new row to a test results data table once its last row is filled in, numbering it and
 * prefilling the company date. When referenceCodeBasedTests is true, a RefCode on the last row is
 * also required. Otherwise the row needs only Date, Time and InsCode. If the last row is
 * incomplete, nothing changes.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        internal void AddNewLine(SAPbouiCOM.DataTable dataTable, SAPbouiCOM.Matrix matrix, bool referenceCodeBasedTests)
        {
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                var dataRowsCount = dataRows.Count;

                // Only the last row is checked, so at most one unfinished row sits at the end.
                dynamic refCode = dataTable.GetValue("RefCode", dataRowsCount - 1);
                dynamic date = dataTable.GetValue("Date", dataRowsCount - 1);
                dynamic time = dataTable.GetValue("Time", dataRowsCount - 1);
                dynamic insCode = dataTable.GetValue("InsCode", dataRowsCount - 1);

                if (!referenceCodeBasedTests)
                {
                    // A Date of DateTime.MinValue or DateTime.MaxValue counts as not entered.
                    if (date != DateTime.MinValue && date != DateTime.MaxValue
                        && !string.IsNullOrEmpty(time)
                        && !string.IsNullOrEmpty(insCode))
                    {
                        dataRows.Add();
                        // RowNo is 1-based. After Add leaves 3 rows, index 2 gets RowNo 3.
                        dataTable.SetValue("RowNo", dataRows.Count - 1, dataRows.Count);
                        dataTable.SetValue("Date", dataRows.Count - 1, ConnectionHolder.GetCompanyDate(""));
                    }
                }
                else
                {
                    if (date != DateTime.MinValue && date != DateTime.MaxValue
                        && !string.IsNullOrEmpty(time)
                        && !string.IsNullOrEmpty(insCode)
                        && !string.IsNullOrEmpty(refCode))
                    {
                        dataRows.Add();
                        dataTable.SetValue("RowNo", dataRows.Count - 1, dataRows.Count);
                        dataTable.SetValue("Date", dataRows.Count - 1, ConnectionHolder.GetCompanyDate(""));
                    }
                }
            }
            finally
            {
                // Releases the Rows COM object even when a read or add throws.
                Memory.ReleaseComObject(dataRows);
            }
        }
    }
}
