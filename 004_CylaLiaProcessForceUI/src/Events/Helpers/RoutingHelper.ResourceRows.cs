/*
 * Provides two static helpers for routing resource rows: one tests whether a property row in a
 * form data table holds no data, the other scans a database data source for the next free resource
 * number within one routing operation.
 */
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class RoutingHelper
    {
        #region RoutingHelpers
        /// <summary>
        /// A row counts as empty only when both numeric columns convert to zero and the
        /// unit-of-measure column is null or empty.
        /// </summary>
        private static bool IsResourcePropertyRowEmpty(DataTable fromDataTable, int rowNo)
        {
            dynamic isProperty1ValueZero = Convert.ToDouble(fromDataTable.GetValue("conValCol", rowNo), System.Globalization.CultureInfo.InvariantCulture) == 0d;

            dynamic areBothValuesZero = isProperty1ValueZero &&
                                        Convert.ToDouble(fromDataTable.GetValue("conVToCol", rowNo), System.Globalization.CultureInfo.InvariantCulture) == 0d;
            dynamic isPropertyRowEmpty = areBothValuesZero && string.IsNullOrEmpty(fromDataTable.GetValue("conUoMCol", rowNo));
            if (isPropertyRowEmpty)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only rows matching both the routing code and the operation number take part in the
        /// maximum.
        /// </summary>
        private static int GetNextRtgOprRscCodeValue(DBDataSource fromDbDataSource, string rtgCode, int rtgOprCode)
        {
            try
            {
                // Starting at 0 means an operation with no matching rows gets 1; e.g.
                // existing numbers 3 and 5 give 6.
                var maxValue = 0;
                // Without a routing code or a positive operation number, no scan happens.
                if (string.IsNullOrEmpty(rtgCode) || rtgOprCode <= 0)
                    return maxValue + 1;
                for (int i = 0; i < fromDbDataSource.Size; i++)
                {
                    // Trailing spaces are trimmed so padded stored codes still equal the requested
                    // code.
                    dynamic currentRtgCode = fromDbDataSource.GetValue("U_RtgCode", i).TrimEnd(' ');
                    int currentRtgOprCode;
                    // Rows whose operation or resource number does not parse are skipped.
                    if (!int.TryParse(fromDbDataSource.GetValue("U_RtgOprCode", i), out currentRtgOprCode)) continue;
                    if
                        (rtgCode == currentRtgCode &&
                        rtgOprCode == currentRtgOprCode
                        )
                    {
                        int currentRtgOprRscCode;
                        if (!int.TryParse(fromDbDataSource.GetValue("U_RtgOprRscCode", i), out currentRtgOprRscCode)) continue;
                        if (currentRtgOprRscCode > maxValue) maxValue = currentRtgOprRscCode;
                    }
                }
                return maxValue + 1;
            }
            catch (Exception)
            {
                // Any other failure falls back to 1.
                return 1;
            }
        }
        #endregion
    }
}
