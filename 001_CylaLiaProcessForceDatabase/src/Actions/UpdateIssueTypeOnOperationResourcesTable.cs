using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class UpdateIssueTypeOnOperationResourcesTable : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Only rows with no issue type yet are set, so values already chosen are kept on later runs. The left join
            // gives 'M' for a resource with no match or a null issue method.
            string query = @"UPDATE t1
SET t1.""U_IssueType"" = COALESCE(t2.""U_IssueMthd"", N'M')
FROM ""@DORBEFEN_OPR2"" t1
LEFT JOIN ""@DORBEFEN_ORSC"" t2 on t1.""U_RscCode"" = t2.""U_RscCode""
WHERE t1.""U_IssueType"" IS NULL";
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                rs.DoQuery(query);
                return new Result();
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
        }
    }
}
