/*
 * Decides whether a routing operation property row in a SAP UI data table is blank: both numeric
 * value columns are zero and the unit-of-measure column is empty.
 */
using SAPbouiCOM;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class RoutingHelper
    {
        private static bool IsOperationPropertyRowEmpty(DataTable fromDataTable, int rowNo)
        {
            // Values are parsed with invariant culture, so a null value counts as zero, and a
            // non-numeric string throws rather than counting as empty.
            if (Convert.ToDouble(fromDataTable.GetValue("conValCol", rowNo), CultureInfo.InvariantCulture) == 0 && Convert.ToDouble(fromDataTable.GetValue("conVToCol", rowNo), CultureInfo.InvariantCulture) == 0 && string.IsNullOrEmpty(fromDataTable.GetValue("conUoMCol", rowNo)))
            {
                return true;
            }
            return false;
        }
    }
}
