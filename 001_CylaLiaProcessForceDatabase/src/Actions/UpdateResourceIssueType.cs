/*
 * Fills null U_IssueType values with 'M' in three child tables by sending a single multi-statement
 * batch. The bracketed table names are SQL Server syntax, so on SAP HANA the action returns an
 * empty Result without touching the database.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.Database.Actions
{
    public class UpdateResourceIssueType : SetupCustomAction
    {
        /// <summary>
        /// The three UPDATE statements are separated only by line breaks and run as one batch. Rows
        /// that already have an issue type are not changed.
        /// </summary>
        private const string Query = @"update  [@DORBEFEN_RTG3] set U_IssueType='M' where U_IssueType is null
update  [@DORBEFEN_BOM16]set U_IssueType='M' where U_IssueType is null
update  [@DORBEFEN_MOR16] set U_IssueType='M' where U_IssueType is null";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (ConnectionHolder.DbType == DatabaseType.SAP_HANA) return new Result();
            SAPbobsCOM.Recordset rs = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                rs.DoQuery(Query);
            }
            finally
            {
                Marshal.ReleaseComObject(rs);
                Marshal.FinalReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
