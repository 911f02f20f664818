/*
 * Normalizes the flag columns of the @DORBEFEN_OMIT table with four UPDATE statements that run in
 * order through one SAP Business One recordset. The null-check function name is picked from the
 * connection's database type: IFNULL on SAP HANA and ISNULL otherwise. Any exception from a query
 * reaches the caller, and the recordset is released in either case.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class UpdatePM_MI : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> queries = new List<string>();
            string queryIsNull = ConnectionHolder.DbType == DatabaseType.SAP_HANA ? "IFNULL" : "ISNULL";

            // A row whose U_ResourceType is already set, but whose U_ResourceCode is null or
            // empty, is also reset to 'N'. The next line applies the same rule to items.
            queries.Add($"UPDATE \"@DORBEFEN_OMIT\" SET \"U_ResourceType\" = N'N' WHERE \"U_ResourceType\" IS NULL OR {queryIsNull}(\"U_ResourceCode\", '') =''");
            queries.Add($"UPDATE \"@DORBEFEN_OMIT\" SET \"U_ItemType\" = N'N' WHERE \"U_ItemType\" IS NULL OR {queryIsNull}(\"U_ItemCode\", '') =''");
            // This statement has no WHERE clause, so every row is recomputed. A row becomes 'Y'
            // when any one of resource code, item code or fixed asset number is non-empty; for
            // example, a row with only U_FixedAssetNo filled still gets 'Y'.
            queries.Add($"UPDATE \"@DORBEFEN_OMIT\" SET \"U_AssignedObjects\" = (CASE WHEN({queryIsNull}(\"U_ResourceCode\", '') <> '' OR {queryIsNull}(\"U_ItemCode\", '') <> '' OR {queryIsNull}(\"U_FixedAssetNo\", '') <> '') THEN N'Y' ELSE N'N' END)");
            queries.Add($"UPDATE \"@DORBEFEN_OMIT\" SET \"U_ParametersFreezed\" = 'Y' WHERE \"U_ParametersFreezed\" IS NULL");

            SAPbobsCOM.Recordset recordset = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                foreach (string query in queries)
                {
                    recordset.DoQuery(query);
                }

                return new Result();
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }
    }
}
