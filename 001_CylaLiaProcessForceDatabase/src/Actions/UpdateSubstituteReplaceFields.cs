/*
 * Sets default values for three replacement flags on @DORBEFEN_SIT1 rows where they are null:
 * U_RplItm becomes 'Y', and U_RplCp and U_RplSc become 'N'. The statements run in list order
 * through one recordset, and existing values are never overwritten.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Actions
{
    [CylaLia.Core.DI.Setup.Attributes.ExecuteInstallAction(true)]
    public class UpdateSubstituteReplaceFields : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();
            List<string> queries = new List<string>();
            queries.Add("UPDATE \"@DORBEFEN_SIT1\" SET \"U_RplItm\" = N'Y' WHERE \"U_RplItm\" IS NULL");
            queries.Add("UPDATE \"@DORBEFEN_SIT1\" SET \"U_RplCp\" = N'N' WHERE \"U_RplCp\" IS NULL");
            queries.Add("UPDATE \"@DORBEFEN_SIT1\" SET \"U_RplSc\" = N'N' WHERE \"U_RplSc\" IS NULL");
            SAPbobsCOM.Recordset recordset = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                foreach (var query in queries)
                {
                    recordset.DoQuery(query);
                }
            }
            catch (Exception e)
            {
                result.Add(new Core.Exceptions.Error(e.Message));
                result.Register("");
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }

            return result;
        }
    }
}
