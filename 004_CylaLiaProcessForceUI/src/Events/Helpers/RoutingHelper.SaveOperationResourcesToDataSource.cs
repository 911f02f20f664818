/*
 * Copies user-edited resource settings from a DataTable into the matching rows of a DBDataSource.
 * Each DataTable row is looked up in the data source by four keys: routing code, operation code,
 * resource line code and resource code. On a match, the default flag, times, rates, remarks and
 * cycle fields are copied across. Rows are never added or removed, so a DataTable row with no
 * match leaves the data source unchanged.
 */
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class RoutingHelper
    {



        /// <summary>
        /// Every DataTable row rescans the data source from its first row, so the work grows with
        /// the DataTable row count times the data source size.
        /// </summary>
        public static void SaveOperationResourcesToDataSource(DataTable fromDataTable, DBDataSource toDbDataSource)
        {
            try
            {
                for(int i = 0; i < fromDataTable.Rows.Count; i++)
                {
                    string rtgCode = fromDataTable.GetValue("U_RtgCode", i);
                    // Convert.ToInt32 throws if a value cannot be converted, which ends the copy
                    // partway through. Rows handled before that point keep their written values.
                    int rtgOprCode = Convert.ToInt32(fromDataTable.GetValue("U_RtgOprCode", i));
                    int rtgResCode = Convert.ToInt32(fromDataTable.GetValue("U_RtgOprRscCode", i));
                    string rscCode = fromDataTable.GetValue("U_RscCode", i);

                    for(int ii = 0; ii < toDbDataSource.Size; ii++)
                    {
                        // Trailing spaces are trimmed only on the data source side, so a padded
                        // code there still equals the unpadded code from the DataTable.
                        var rtgCodeDs = toDbDataSource.GetValue("U_RtgCode", ii).TrimEnd();
                        int rtgOprCodeDs = Convert.ToInt32(toDbDataSource.GetValue("U_RtgOprCode", ii));
                        int rtgOprResCodeDs = Convert.ToInt32(toDbDataSource.GetValue("U_RtgOprRscCode", ii));
                        var resCodeDs = toDbDataSource.GetValue("U_RscCode", ii).TrimEnd();

                        if (rtgCode == rtgCodeDs &&
                            rtgOprCode == rtgOprCodeDs &&
                            rtgResCode == rtgOprResCodeDs &&
                            rscCode == resCodeDs)
                        {
                            // The break sits inside this check. When IsResourceRowEmpty returns
                            // true, the scan moves on to later data source rows and nothing is
                            // written.
                            if (!IsResourceRowEmpty(fromDataTable, i))
                            {
                                // Each grid column maps by name to one data source field. Renaming
                                // either side means updating the pair here.
                                toDbDataSource.SetValue("U_IsDefault", ii, fromDataTable.GetValue("rscIsDCol", i));
                                toDbDataSource.SetValue("U_QueueTime", ii, fromDataTable.GetValue("rscQuTCol", i));
                                toDbDataSource.SetValue("U_SetupTime", ii, fromDataTable.GetValue("rscSeTCol", i));
                                toDbDataSource.SetValue("U_RunTime", ii, fromDataTable.GetValue("rscRuTCol", i));
                                toDbDataSource.SetValue("U_StockTime", ii, fromDataTable.GetValue("rscStTCol", i));

                                toDbDataSource.SetValue("U_QueueRate", ii, fromDataTable.GetValue("rscQuRCol", i));
                                toDbDataSource.SetValue("U_SetupRate", ii, fromDataTable.GetValue("rscSeRCol", i));
                                toDbDataSource.SetValue("U_RunRate", ii, fromDataTable.GetValue("rscRuRCol", i));
                                toDbDataSource.SetValue("U_StockRate", ii, fromDataTable.GetValue("rscStRCol", i));

                                toDbDataSource.SetValue("U_Remarks", ii, fromDataTable.GetValue("rscRmkCol", i));
                                toDbDataSource.SetValue("U_HasCycles", ii, fromDataTable.GetValue("rscHcaCol", i));
                                toDbDataSource.SetValue("U_CycleCap", ii, fromDataTable.GetValue("rscccaCol", i));
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
