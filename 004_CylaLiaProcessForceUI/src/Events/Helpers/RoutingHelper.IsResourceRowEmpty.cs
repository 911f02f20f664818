/*
 * Reports whether one row of a SAP Business One UI data table holds no resource data: a blank
 * rscIsDCol value and zero in four time columns.
 */
using Newtonsoft.Json.Linq;
using NLog.Fluent;
using SAPbouiCOM;
using System;
using System.Data;
using System.Data.Common;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class RoutingHelper
    {
        private static bool IsResourceRowEmpty(SAPbouiCOM.DataTable fromDataTable, int rowNo)
        {
            // The && checks stop at the first filled column, so a rscQuTCol of 5 returns false
            // without reading the rest.
            if (string.IsNullOrEmpty(fromDataTable.GetValue("rscIsDCol", rowNo)) && Convert.ToInt32(fromDataTable.GetValue("rscQuTCol", rowNo)) == 0 && Convert.ToInt32(fromDataTable.GetValue("rscSeTCol", rowNo)) == 0 && Convert.ToInt32(fromDataTable.GetValue("rscRuTCol", rowNo)) == 0 && Convert.ToInt32(fromDataTable.GetValue("rscStTCol", rowNo)) == 0)
                return true;
            return false;
        }
    }
}
