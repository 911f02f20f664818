/*
 * Fills U_CostTotal as U_Result times U_ItemCost on @DORBEFEN_MOR3, MOR1 and MOR4 rows. Only rows
 * whose U_CostTotal is still null are touched, so a rerun leaves earlier values alone. If either
 * factor is null, the product stays null.
 */
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.Database.Actions
{
    class MOR_CostTotalValue : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result res = new Result();
            Recordset recordset = null;

            try
            {
                string queryMor3 = @"update ""@DORBEFEN_MOR3"" set ""U_CostTotal"" = ""U_Result"" * ""U_ItemCost"" where ""U_CostTotal"" is null";
                string queryMor1 = @"update ""@DORBEFEN_MOR1"" set ""U_CostTotal"" = ""U_Result"" * ""U_ItemCost"" where ""U_CostTotal"" is null";
                string queryMor4 = @"update ""@DORBEFEN_MOR4"" set ""U_CostTotal"" = ""U_Result"" * ""U_ItemCost"" where ""U_CostTotal"" is null";

                recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;

                recordset.DoQuery(queryMor3);
                recordset.DoQuery(queryMor1);
                recordset.DoQuery(queryMor4);
            }
            catch
            {

                // Any failure becomes error 29000013 in the returned Result instead of an
                // exception. Updates that already ran are kept.
                res.Add(new Error(29000013, "Error while updateing manufacturing order "));
                res.Register("");
            }
            finally
            {
                // The recordset is null if the failure came before it was assigned or if the cast
                // gave null.
                if (recordset != null)
                    Core.DI.Tools.Memory.ReleaseComObject(recordset);
            }

            return res;
        }
    }
}
