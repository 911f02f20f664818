/*
 * Fills empty U_Sorting values in @DORBEFEN_OITC with a fixed-width key built from the item code,
 * revision code and cost category code, on SQL Server only. On HANA the table is left untouched
 * and an empty Result is returned.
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
    public class UpdateMissingItemCostingSortingData : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (ConnectionHolder.DbType == DatabaseType.HANA)
                return new Result();
            var result = new Result();
            var recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                // Each part is padded with spaces to 50, 20 and 3 characters. Item A1, revision R1
                // and category C give A1 plus 48 spaces, R1 plus 18 spaces and C plus 2 spaces, 73
                // characters in all.
                recordset.DoQuery("UPDATE [@DORBEFEN_OITC] SET U_Sorting = (U_ItemCode + (SPACE(50 - LEN(U_ItemCode))) + (U_RevCode + SPACE(20 - LEN(U_RevCode))) + (U_CostCategoryCode + SPACE(3 - LEN(U_CostCategoryCode)))) WHERE ISNULL(U_Sorting, N'') = N''");
            }
            catch (Exception exception)
            {
                result.Add(new Error(exception.Message));
                result.Register("The update of missing item costing sorting data has failed.");
            }
            finally
            {
                recordset.ReleaseComObject();
            }

           return result;
        }
    }
}
