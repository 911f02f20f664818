/*
 * Fills empty U_Sorting values in @DORBEFEN_ORCT with a fixed-width key of the resource code and
 * cost category code, on SQL Server only. On HANA nothing runs and an empty Result is returned.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.692)]
    public class UpdateMissingResourceCostingSortingData : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (ConnectionHolder.DbType == DatabaseType.HANA)
                return new Result();
            var result = new Result();
            var recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                // The resource code is padded to 20 characters and the cost category to 3.
                // Resource R5 with category C becomes R5, 18 spaces, C and 2 spaces, 23 characters
                // in all.
                recordset.DoQuery("UPDATE [@DORBEFEN_ORCT] SET U_Sorting = (U_RscCode + (SPACE(20 - LEN(U_RscCode))) + (U_CostCategoryCode + SPACE(3 - LEN(U_CostCategoryCode)))) WHERE ISNULL(U_Sorting, N'') = N''");
            }
            catch (Exception exception)
            {
                result.Add(new Error(exception.Message));
                result.Register("The update of missing resource costing sorting data has failed.");
            }
			finally
            {
                recordset.ReleaseComObject();
            }

			return result;
        }
    }
}
